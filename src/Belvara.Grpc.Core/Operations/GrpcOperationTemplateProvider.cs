using Belvara.Core.Api.Operations;
using Belvara.Data.Api.Models;
using Belvara.Grpc.Core.Extensions;
using Belvara.Grpc.Core.Importer;
using Belvara.Grpc.Core.Models;
using Belvara.Grpc.Core.Utils;
using Belvara.Grpc.Data;
using Belvara.Grpc.Data.Models;

namespace Belvara.Grpc.Core.Operations;

/// <summary>
/// Fills gRPC operations from the imported methods; the template id is the method's full name,
/// looked up in the operation's import stream.
/// </summary>
public class GrpcOperationTemplateProvider(
    ProtoRegistryAccessor protoRegistryAccessor,
    ProtoExampleMessageProvider exampleMessageProvider,
    ProtoJsonFormatterFactory jsonFormatterFactory)
    : IOperationTemplateProvider<GrpcOperationDetail, GrpcRequest>
{
    public string ProviderName => GrpcConstants.InvokerName;

    public IEnumerable<IOperationTemplate> GetTemplates()
    {
        return protoRegistryAccessor.GetMethodDescriptorsByImportStream()
            .SelectMany(x => x.Value.Select(m => new GrpcOperationTemplate(m, x.Key)));
    }

    /// <summary>
    /// Sets only the method and the call type; the request comes from the overload that takes a
    /// GrpcRequest. An unknown method throws.
    /// </summary>
    public void ApplyTemplate(IOperationWithDetail<GrpcOperationDetail, GrpcRequest> operation, string methodFqn)
    {
        var method = protoRegistryAccessor.FindMethod(methodFqn, operation.ImportStreamId);
        operation.Details.MethodFqn = method.FullName;
        operation.OperationType = method.GetOperationType();
    }

    /// <summary>
    /// Without a method there is nothing to fill: the operation stays a unary call until a method
    /// is chosen.
    /// </summary>
    public void ApplyDefaultTemplate(IOperationWithDetail<GrpcOperationDetail, GrpcRequest> operation)
    {
    }

    /// <summary>
    /// The request gets an example message of the method's input type. When the method is not
    /// imported, the request keeps what it has.
    /// </summary>
    public void ApplyTemplate(IOperationWithDetail<GrpcOperationDetail, GrpcRequest> operation, GrpcRequest request)
    {
        if (!protoRegistryAccessor.TryFindMethod(operation.Details.MethodFqn, operation.ImportStreamId, out var method))
        {
            return;
        }

        var message = exampleMessageProvider.NewExampleMessage(method.InputType);
        request.JsonContent = jsonFormatterFactory.CreateFormatter(operation.ImportStreamId).Format(message);
    }

    public void ResetOperation(IOperationWithDetail<GrpcOperationDetail, GrpcRequest> operation)
    {
        operation.Requests.Clear();
        var request = new GrpcRequest();
        ApplyTemplate(operation, request);
        operation.Requests.Add(request);
    }
}
