/*
 * Fills an operation's computed gRPC details from the proto registry: whether its method is
 * imported, a JSON schema for the request message, and a proto declaration text for the method.
 * When an operation is loaded without an import stream, it is first given the first stream the
 * registry lists for its method, and the details are then computed against that stream.
 */
using Belvara.Data.Api.Models;
using Belvara.Grpc.Core.Validation;
using Belvara.Grpc.Data;
using Belvara.Grpc.Data.Models;
using Belvara.Grpc.Core.Importer;
using Belvara.Grpc.Core.ProtoDeclaration;

namespace Belvara.Grpc.Core.Operations;

public class GrpcComputedDetailsLoader : IGrpcOperationLoadedHook
{
    private readonly ProtoJsonSchemaGenerator _generator;
    private readonly ProtoRegistryAccessor _protoRegistryAccessor;

    public GrpcComputedDetailsLoader(
        ProtoJsonSchemaGenerator generator,
        ProtoRegistryAccessor protoRegistryAccessor)
    {
        _generator = generator;
        _protoRegistryAccessor = protoRegistryAccessor;
    }

    public void OperationLoaded(IOperationWithDetail<GrpcOperationDetail, GrpcRequest> operation)
    {
        // An existing stream id is kept. An id is filled in only when none is set and the registry
        // knows the method. If the lookup fails, the id stays null and the details below take the
        // not-imported branch.
        if (!operation.ImportStreamId.HasValue
            && _protoRegistryAccessor.TryGetFirstImportStreamIdByMethodFqn(operation.Details.MethodFqn, out var importStreamId))
        {
            operation.ImportStreamId = importStreamId;
        }

        LoadComputedDetails(operation.Details.MethodFqn, operation.Details, operation.ImportStreamId);
    }

    public GrpcOperationComputedDetails LoadComputedDetails(string methodFqn, Guid? importStreamId)
    {
        var details = new GrpcOperationComputedDetails();
        LoadComputedDetails(methodFqn, details, importStreamId);
        return details;
    }

    public void LoadComputedDetails(string methodFqn, GrpcOperationComputedDetails details, Guid? importStreamId)
    {
        // A missing id, or a method that is not found in that stream, gives MethodImported false
        // and the empty schema. That branch does not touch Declaration, so a details object reused
        // across calls keeps whatever Declaration it already had.
        if (importStreamId.HasValue && _protoRegistryAccessor.TryFindMethod(methodFqn, importStreamId.Value, out var method))
        {
            details.MethodImported = true;
            details.JsonSchema = _generator.GenerateJsonSchemaForMessage(method.InputType);
            details.Declaration = ProtoDeclarationStringSerializer.SerializeDeclaration(method);
        }
        else
        {
            details.MethodImported = false;
            details.JsonSchema = _generator.EmptyJsonSchema;
        }
    }
}
