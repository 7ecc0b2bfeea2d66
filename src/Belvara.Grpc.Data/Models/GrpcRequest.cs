/*
 * Request body, either inline JsonContent or a file Location relative to the operation.
 */
namespace Belvara.Grpc.Data.Models;

public class GrpcRequest
{
    public string? Location { get; set; }
    public string? JsonContent { get; set; }
}
