// Stand-in for the GrpcRichError package (namespace GrpcRichError), which the registry does not
// serve. It has only the member Belvara's AbstractGrpcInvoker calls and hands the work on to
// Grpc.StatusProto.

using Grpc.Core;

namespace GrpcRichError;

public static class RpcExceptionExtensions
{
    /// <summary>
    /// Reads the google.rpc.Status from the "grpc-status-details-bin" trailer; null when it is
    /// absent, InvalidProtocolBufferException when its bytes do not parse.
    /// </summary>
    public static Google.Rpc.Status? GetRichStatus(this RpcException exception) => exception.GetRpcStatus();
}
