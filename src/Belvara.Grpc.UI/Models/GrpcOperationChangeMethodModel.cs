/*
 * Holds the inputs for changing an operation's method. Unlike in the details lookup, its import
 * stream id is non-nullable.
 */
namespace Belvara.Grpc.UI.Models;

public class GrpcOperationChangeMethodModel
{
    public string OperationPath { get; set; } = string.Empty;

    public string NewMethodFqn { get; set; } = string.Empty;

    public Guid NewImportStreamId { get; set; }

    public bool OverwriteRequests { get; set; }
}
