using Google.Protobuf.Reflection;
using Belvara.Data.Api.Models;

namespace Belvara.Grpc.Core.Extensions;

public static class MethodDescriptorExtensions
{
    public static OperationType GetOperationType(this MethodDescriptor method) =>
        (method.IsClientStreaming, method.IsServerStreaming) switch
        {
            (true, true) => OperationType.DuplexStreaming,
            (true, false) => OperationType.ClientStreaming,
            (false, true) => OperationType.ServerStreaming,
            _ => OperationType.Unary,
        };
}
