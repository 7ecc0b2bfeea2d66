/*
 * An operation tree node with an invoker name, an operation type, an optional type hint and an
 * optional import stream id.
 */
using System;
using Belvara.Data.Api.Models;

namespace Belvara.Data.Models;

public class Operation : OperationTreeNode, IOperation
{
    public string InvokerName { get; set; } = string.Empty;

    public Operation()
    {
    }

    /// <summary>
    /// Copies exactly these seven values from any IOperation. Every other member of the new object
    /// keeps its default.
    /// </summary>
    public Operation(IOperation operation)
    {
        Name = operation.Name;
        Path = operation.Path;
        ProjectRelativePath = operation.ProjectRelativePath;
        OperationType = operation.OperationType;
        InvokerName = operation.InvokerName;
        TypeHint = operation.TypeHint;
        ImportStreamId = operation.ImportStreamId;
    }


    public OperationType OperationType { get; set; }

    public string? TypeHint { get; set; }
    public Guid? ImportStreamId { get; set; }
}
