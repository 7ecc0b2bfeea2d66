/*
 * Trailer message holding the status, the trailer entries and an optional duration.
 */
using Belvara.Data.Api.Models;

namespace Belvara.Grpc.Data.Models;

public class GrpcResponseTrailers : InvokerMessage
{
    public TimeSpan? Duration { get; set; }
    public double? DurationMillis { get; set; }
    public GrpcStatus Status { get; set; } = new();
    public List<GrpcKeyValueEntry> Trailer { get; set; } = new();
}
