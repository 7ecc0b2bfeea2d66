/*
 * Creates one GrpcInvokerTracer per operation and uses the operation type to choose which message
 * event is left out of timings.
 */
using Belvara.Core.Api.Tracing;
using Belvara.Data.Api.Models;
using Belvara.Grpc.Data.Models;

namespace Belvara.Grpc.Core.Tracing;

public class GrpcInvokerTracerFactory(TimeProvider timeProvider)
    : IInvokerTracerFactory<GrpcInvokerTracer, GrpcOperationDetail, GrpcRequest>
{
    public string Name => "grpc";

    public GrpcInvokerTracer NewInvokerTracer(IOperationWithDetail<GrpcOperationDetail, GrpcRequest> operation)
    {
        // Unary and server-streaming calls leave MessageSent untimed, client streaming leaves
        // MessageReceived untimed, and any other type keeps both.
        var requestResponse =
            operation.OperationType == OperationType.Unary ||
            operation.OperationType == OperationType.ServerStreaming;
        var clientStreaming = operation.OperationType == OperationType.ClientStreaming;

        return new GrpcInvokerTracer(timeProvider, requestResponse, clientStreaming);
    }
}
