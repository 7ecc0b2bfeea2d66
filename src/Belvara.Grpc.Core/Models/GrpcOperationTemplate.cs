using Google.Protobuf.Reflection;
using Belvara.Data.Api.Models;
using Belvara.Grpc.Core.Extensions;

namespace Belvara.Grpc.Core.Models;

/// <summary>
/// One imported method, keyed by its full name and the stream it came from.
/// </summary>
public class GrpcOperationTemplate : IOperationTemplate
{
    internal GrpcOperationTemplate(MethodDescriptor method, Guid importStreamId)
    {
        Id = method.FullName;
        Details = new GrpcOperationTemplateDetails(method.Service.FullName, method.Name, method.GetOperationType());
        ImportStreamId = importStreamId;
    }

    public string Id { get; }

    public object Details { get; }

    public Guid ImportStreamId { get; }
}
