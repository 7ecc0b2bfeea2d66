/*
 * Invoker message holding the response header entries as a list.
 */
using Belvara.Data.Api.Models;

namespace Belvara.Grpc.Data.Models;

public class GrpcResponseHeaders : InvokerMessage
{
    public List<GrpcKeyValueEntry> Header { get; set; } = new();
}
