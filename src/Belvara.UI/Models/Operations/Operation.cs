/*
 * A single operation node. It derives from Belvara.Data.Models.OperationTreeNode, named in full,
 * and adds the invoker name, operation type, type hint and import stream.
 */
using Belvara.Data.Api.Models;
using Belvara.Data.Models;
using System.Diagnostics.CodeAnalysis;

namespace Belvara.UI.Models.Operations;

public class Operation : Belvara.Data.Models.OperationTreeNode
{
  public string InvokerName { get; set; } = string.Empty;

  public OperationType OperationType { get; set; }

  public string? TypeHint { get; set; }
  public Guid? ImportStreamId { get; set; }
}
