// Stand-in for the mixpanel-csharp package (namespace Mixpanel), which the registry does not
// serve. It has only the members Belvara's TelemetryService calls: messages are built as the
// package builds them, and Send drops them: it keeps and sends nothing.

namespace Mixpanel;

public class MixpanelConfig
{
    public Action<string, Exception>? ErrorLogFn { get; set; }
}

public class MixpanelMessage
{
    public IDictionary<string, object?> Data { get; set; } = new Dictionary<string, object?>();
}

public class MixpanelClient
{
    private readonly string _token;

    public MixpanelClient(string token, MixpanelConfig? config = null) => _token = token;

    /// <summary>
    /// Builds {"event": name, "properties": {token, distinct_id, ...the properties of data}}.
    /// </summary>
    public MixpanelMessage GetTrackMessage(string @event, object distinctId, object? properties = null)
    {
        var props = new Dictionary<string, object?>
        {
            ["token"] = _token,
            ["distinct_id"] = distinctId,
        };

        if (properties is IDictionary<string, object?> dictionary)
        {
            foreach (var (key, value) in dictionary)
            {
                props[key] = value;
            }
        }
        else if (properties is not null)
        {
            foreach (var property in properties.GetType().GetProperties())
            {
                props[property.Name] = property.GetValue(properties);
            }
        }

        return new MixpanelMessage
        {
            Data = new Dictionary<string, object?> { ["event"] = @event, ["properties"] = props }
        };
    }

    /// <summary>
    /// Sends nothing: the analytics service is not part of this build.
    /// </summary>
    public bool Send(IEnumerable<MixpanelMessage> messages) => true;
}
