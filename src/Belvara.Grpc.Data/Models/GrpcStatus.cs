/*
 * Call outcome status; Ok is true only when StatusCode equals zero.
 */
namespace Belvara.Grpc.Data.Models;

public class GrpcStatus
{
    public int StatusCode { get; set; }
    public bool Ok => StatusCode == 0;
    public string StatusName { get; set; } = string.Empty;
    public string Detail { get; set; } = string.Empty;
}
