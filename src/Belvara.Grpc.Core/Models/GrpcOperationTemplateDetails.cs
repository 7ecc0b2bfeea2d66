using Belvara.Data.Api.Models;

namespace Belvara.Grpc.Core.Models;

/// <summary>
/// Holds what template listings need to display: service, method and call type.
/// </summary>
public class GrpcOperationTemplateDetails(string service, string method, OperationType operationType)
{
    public string Service { get; } = service;

    public string Method { get; } = method;

    public OperationType OperationType { get; } = operationType;
}
