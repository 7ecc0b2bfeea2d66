/*
 * An operation file node naming its invoker and streaming kind, with an optional type hint and
 * import stream link.
 */
namespace Belvara.Data.Api.Models;

public interface IOperation : IFileNode
{
    string InvokerName { get; set; }
    OperationType OperationType { get; set; }
    string ProjectRelativePath { get; set; }
    string ProjectRelativePathWithoutExtension { get; }

    string? TypeHint { get; set; }
    Guid? ImportStreamId { get; set; }
}
