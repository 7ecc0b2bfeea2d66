using Grpc.Net.Client.Web;
using Belvara.Grpc.Data.Models;

namespace Belvara.Grpc.Core.Extensions;

public static class GrpcModeExtensions
{
    /// <summary>
    /// Only the two web modes have a gRPC-Web counterpart; plain gRPC throws.
    /// </summary>
    public static GrpcWebMode ToGrpcWebMode(this GrpcMode mode) => mode switch
    {
        GrpcMode.GrpcWeb => GrpcWebMode.GrpcWeb,
        GrpcMode.GrpcWebText => GrpcWebMode.GrpcWebText,
        _ => throw new ArgumentOutOfRangeException(nameof(mode), mode, "no gRPC-Web mode"),
    };
}
