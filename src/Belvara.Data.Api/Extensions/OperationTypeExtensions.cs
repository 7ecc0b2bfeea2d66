/*
 * Reports which sides of an OperationType stream: DuplexStreaming streams both, ClientStreaming
 * only requests, ServerStreaming only responses, and Unary neither.
 */
using Belvara.Data.Api.Models;

namespace Belvara.Data.Api.Extensions;

public static class OperationTypeExtensions
{
    public static bool HasStreamedRequests(this OperationType operationType)
    {
        return operationType == OperationType.ClientStreaming || operationType == OperationType.DuplexStreaming;
    }

    public static bool HasStreamedResponses(this OperationType operationType)
    {
        return operationType == OperationType.ServerStreaming || operationType == OperationType.DuplexStreaming;
    }
}
