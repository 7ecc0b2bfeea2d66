/*
 * One parsed metric; duration and description are null when absent.
 */
namespace Belvara.Common.ServerTiming;

public record ServerTimingMetric(string Name, double? Duration, string? Description);
