/*
 * Says whether requests, responses, both or neither stream; see OperationTypeExtensions.
 */
namespace Belvara.Data.Api.Models;

public enum OperationType
{
    Unary,
    ClientStreaming,
    ServerStreaming,
    DuplexStreaming,
}
