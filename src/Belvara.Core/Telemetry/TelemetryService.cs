/*
 * Queues analytics events for Mixpanel and sends them in batches. Track and TrackAsync build a
 * track message from an event name and optional data, stamp it with the current time, and hand it
 * to a BackgroundFunctionBuffer, which passes collected messages to FlushEvents for sending
 * through the client. Init must run first. It supplies the installation id used as the distinct
 * id, applies the stored opt-in, and starts periodic flushing. Tracking stays on only while both
 * the user's choice and the DisableTelemetry config flag allow it.
 */
using Belvara.Common.Utils;
using Belvara.Core.AppInfos;
using Belvara.Core.Models;
using Belvara.Data.Models;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Mixpanel;

namespace Belvara.Core.Telemetry;

public sealed class TelemetryService : IAsyncDisposable, IDisposable
{
    private const string MixpanelToken = "YOUR_MIXPANEL_TOKEN";
    private const string MixpanelPropertiesParameterName = "properties";
    private const int BufferSize = 100;
    private static readonly TimeSpan AutoFlushInterval = TimeSpan.FromMinutes(10);

    private readonly MixpanelClient _client;
    private readonly BackgroundFunctionBuffer<MixpanelMessage> _buffer;
    private readonly IServiceProvider _serviceProvider;
    private readonly ILogger<TelemetryService> _logger;
    private readonly BelvaraConfig _config;

    private bool _disabled;
    private string _distinctId = string.Empty;

    public TelemetryService(IServiceProvider serviceProvider, ILogger<TelemetryService> logger)
    {
        var config = new MixpanelConfig
        {
            ErrorLogFn = (msg, err) => logger.LogInformation(err, msg)
        };
        _client = new MixpanelClient(MixpanelToken, config);
        _serviceProvider = serviceProvider;
        _logger = logger;
        // FlushEvents is the callback through which the buffer delivers a batch, and BufferSize is
        // passed as the buffer's size.
        _buffer = new BackgroundFunctionBuffer<MixpanelMessage>(BufferSize, FlushEvents);
        _config = serviceProvider.GetRequiredService<BelvaraConfig>();
    }

    public bool IsEnabled => !_disabled;

    public void Dispose() => _buffer.Dispose();
    public ValueTask DisposeAsync() => _buffer.DisposeAsync();

    public Task FlushAsync() => _buffer.FlushAsync();
    public void Flush() => _buffer.Flush();

    public void Track(object eventName, object? data = null)
    {
        // A disabled event is dropped before any message is built, so nothing is queued.
        if (_disabled)
        {
            return;
        }

        var msg = BuildMessage(eventName, data);
        _buffer.Add(msg);
    }

    public async Task TrackAsync(object eventName, object? data = null)
    {
        if (_disabled)
        {
            return;
        }

        var msg = BuildMessage(eventName, data);
        await _buffer.AddAsync(msg);
    }

    public async Task SetEnabled(bool enabled)
    {
        // Config can force tracking off: enabled true with DisableTelemetry true gives _disabled
        // true. Only the user's raw choice is persisted below, so the config override is never
        // written into AppInfo.
        _disabled = !(enabled && !_config.DisableTelemetry);

        await _serviceProvider.WithService<AppInfoService>(appInfoService =>
            appInfoService.SetTelemetryEnabled(enabled));
    }

    internal void Init(Models.AppInfo appInfo)
    {
        // Only the first call takes effect, so later calls change neither the id, the enabled
        // state nor the flush timer.
        if (_distinctId.Length > 0)
        {
            return;
        }

        _distinctId = appInfo.InstallationId.ToString();
        _disabled = !(appInfo.TelemetryEnabled && !_config.DisableTelemetry);
        _buffer.StartAutoFlush(AutoFlushInterval);
    }

    private void FlushEvents(IReadOnlyCollection<MixpanelMessage> mixpanelMessages)
    {
        _client.Send(mixpanelMessages);

        _logger.LogInformation("saved {Count} telemetry events", mixpanelMessages.Count);
    }

    private MixpanelMessage BuildMessage(object eventName, object? data = null)
    {
        // The event name can be any object whose ToString yields the name, such as a
        // TelemetryEvent value.
        var msg = _client.GetTrackMessage(eventName.ToString()!, _distinctId, data);
        SetTime(msg);

        return msg;
    }

    private void SetTime(MixpanelMessage msg)
    {
        // Set the time, to make sure it does not get messed up when sending the message at a later time.
        if (((IDictionary<string, object?>)msg.Data)[MixpanelPropertiesParameterName] is not IDictionary<string, object?>
            eventPropertiesDataDictionary)
        {
            // A message whose properties entry is not a string-keyed dictionary is sent without
            // the time override.
            return;
        }

        eventPropertiesDataDictionary["time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }
}
