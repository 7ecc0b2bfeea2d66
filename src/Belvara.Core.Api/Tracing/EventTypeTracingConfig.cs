/*
 * Pairs the tracing flags of an event type with an optional timing label, and offers presets for
 * common combinations. Every preset includes Logged. The Timed factories take a label, while
 * Logged, WithMeta and Hidden leave it null.
 */
namespace Belvara.Core.Api.Tracing;

public readonly record struct EventTypeTracingConfig(EventTypeTracingFlags Flags, string? TimingLabel = null)
{
    public static readonly EventTypeTracingConfig Logged = new(EventTypeTracingFlags.Logged);
    public static readonly EventTypeTracingConfig WithMeta = new(EventTypeTracingFlags.Logged | EventTypeTracingFlags.HasMetaEvent);
    public static readonly EventTypeTracingConfig Hidden = new(EventTypeTracingFlags.Logged | EventTypeTracingFlags.Hidden);

    /// <summary>
    /// Sets all four flags at once: Logged, HasMetaEvent, Timed and TimedPointInTime.
    /// </summary>
    public static EventTypeTracingConfig TimedPointInTimeWithMeta(string timingLabel) =>
        new(EventTypeTracingFlags.Logged | EventTypeTracingFlags.HasMetaEvent | EventTypeTracingFlags.Timed | EventTypeTracingFlags.TimedPointInTime, timingLabel);

    public static EventTypeTracingConfig Timed(string timingLabel) =>
        new(EventTypeTracingFlags.Logged | EventTypeTracingFlags.Timed, timingLabel);

    public static EventTypeTracingConfig TimedPointInTime(string timingLabel) =>
        new(EventTypeTracingFlags.Logged | EventTypeTracingFlags.Timed | EventTypeTracingFlags.TimedPointInTime, timingLabel);
}
