/*
 * Callback that runs on each gRPC operation after its request bodies are read.
 */
using Belvara.Data.Api.Models;
using Belvara.Grpc.Data.Models;

namespace Belvara.Grpc.Data;

public interface IGrpcOperationLoadedHook
{
    void OperationLoaded(IOperationWithDetail<GrpcOperationDetail, GrpcRequest> operation);
}
