/*
 * Moves a stored gRPC operation to another method from a given import stream and saves it.
 * Recomputing the computed details comes first and acts as the gate: if the new method is not in
 * that stream, the method returns early and nothing is stored. Otherwise the stream id, method
 * name and operation type are updated. The requests are then either replaced by one fresh request
 * or trimmed to suit the new type before the operation is stored.
 */
using Belvara.Core.Api.Operations;
using Belvara.Data.Api.Extensions;
using Belvara.Data.Api.Models;
using Belvara.Grpc.Core.Extensions;
using Belvara.Grpc.Core.Importer;
using Belvara.Grpc.Data.Models;

namespace Belvara.Grpc.Core.Operations;

public class GrpcOperationChangeMethodHandler
{
    private readonly GrpcComputedDetailsLoader _computedDetailsLoader;
    private readonly ProtoRegistryAccessor _registryAccessor;
    private readonly IOperationService _operationService;

    public GrpcOperationChangeMethodHandler(
        GrpcComputedDetailsLoader computedDetailsLoader,
        ProtoRegistryAccessor registryAccessor,
        IOperationService operationService)
    {
        _computedDetailsLoader = computedDetailsLoader;
        _registryAccessor = registryAccessor;
        _operationService = operationService;
    }

    public async Task ChangeMethod(
        string operationPath,
        string newMethodFqn,
        Guid newImportStreamId,
        bool overwriteRequests)
    {
        // The direct cast means any loaded operation that is not a gRPC operation with these
        // detail and request types throws InvalidCastException here.
        var operation = (IOperationWithDetail<GrpcOperationDetail, GrpcRequest>)await _operationService.LoadOperationWithDetails(operationPath);
        // The details object is updated in place. Even on the early return below, the in-memory
        // details already describe the new method's lookup result.
        _computedDetailsLoader.LoadComputedDetails(newMethodFqn, operation.Details, newImportStreamId);

        if (operation.Details.MethodImported != true)
        {
            return;
        }

        // This must be read before OperationType is overwritten, because RemoveRequestsIfTooMany
        // compares the old type with the new one.
        var oldOperationType = operation.OperationType;

        var newMethod = _registryAccessor.FindMethod(newMethodFqn, newImportStreamId);
        operation.ImportStreamId = newImportStreamId;
        operation.Details.MethodFqn = newMethodFqn;
        operation.OperationType = newMethod.GetOperationType();

        if (overwriteRequests)
        {
            // The fresh request is created after OperationType has been updated, so GetNewRequest
            // sees the new method's type.
            operation.Requests.Clear();
            operation.AddRequest((GrpcRequest)_operationService.GetNewRequest(operation));
        }
        else
        {
            RemoveRequestsIfTooMany(operation, oldOperationType);
        }

        await _operationService.StoreOperation(operation);
    }

    private void RemoveRequestsIfTooMany(
        IOperationWithDetail<GrpcOperationDetail, GrpcRequest> operation,
        OperationType oldOperationType)
    {
        // only do this if we converted from a type containing requests to a type without any requests,
        // otherwise we don't know what is expected: the streaming behavior or multiple requests
        if (!oldOperationType.HasStreamedRequests() || operation.OperationType.HasStreamedRequests())
        {
            return;
        }

        // Example: an operation whose old type has streamed requests and whose new type does not,
        // with three requests, keeps only the first. With zero requests, one new request is added
        // so the operation is not left empty.
        if (operation.Requests.Count == 0)
        {
            operation.AddRequest((GrpcRequest)_operationService.GetNewRequest(operation));
        }
        else
        {
            var keptRequest = operation.Requests[0];
            operation.Requests.Clear();
            operation.AddRequest(keptRequest);
        }
    }
}
