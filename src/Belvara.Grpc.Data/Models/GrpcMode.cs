/*
 * gRPC wire variants; Grpc is zero, so it is the enum default.
 */
namespace Belvara.Grpc.Data.Models;

public enum GrpcMode
{
    Grpc = 0,
    GrpcWeb = 1,
    GrpcWebText = 2,
}
