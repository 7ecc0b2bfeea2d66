/*
 * Invoker message for a timed event or a point in time, with both wall-clock and offset times.
 */
namespace Belvara.Data.Api.Models;

public class TimingMessage : InvokerMessage
{
    public Guid EventId { get; set; }
    public Guid? StartEventId { get; set; }
    public DateTime Start { get; set; }
    public DateTime? End { get; set; }
    public long StartOffsetMillis { get; set; }
    public long? EndOffsetMillis { get; set; }
    /// <summary>
    /// Null while End is null; otherwise End minus Start.
    /// </summary>
    public TimeSpan? Duration => End - Start;
    /// <summary>
    /// Offsets 120 and 450 give 330; null while EndOffsetMillis is null.
    /// </summary>
    public double? DurationMillis => EndOffsetMillis - StartOffsetMillis;
    public string Label { get; set; } = string.Empty;

    public bool Running { get; set; }
    public bool IsPointInTime { get; set; }
}
