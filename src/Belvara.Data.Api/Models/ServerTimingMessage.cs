/*
 * Invoker message carrying the server timing metrics passed to its constructor.
 */
using Belvara.Common.ServerTiming;

namespace Belvara.Data.Api.Models;

public class ServerTimingMessage(IReadOnlyCollection<ServerTimingMetric> metrics) : InvokerMessage
{
    public IReadOnlyCollection<ServerTimingMetric> Metrics { get; } = metrics;
}
