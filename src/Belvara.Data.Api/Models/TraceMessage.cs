/*
 * Invoker message describing one named trace event, with its timestamp, an optional duration and a
 * details dictionary.
 */
namespace Belvara.Data.Api.Models;

public class TraceMessage : InvokerMessage
{
    public string EventName { get; set; } = string.Empty;
    public DateTime TimeStamp { get; set; }
    public string FormattedTimeStamp { get; set; } = string.Empty;
    public TimeSpan? Duration { get; set; }
    public double? DurationMillis { get; set; }
    /// <summary>
    /// Starts empty rather than null.
    /// </summary>
    public Dictionary<string, object> Details { get; set; } = new();
}
