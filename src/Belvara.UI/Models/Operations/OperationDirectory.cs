/*
 * A directory node of the operation tree. It nests child directories through Directories and lists
 * the operations and collections directly inside it; all three lists start empty and can be
 * replaced.
 */
using Belvara.Data.Models;
using System.Diagnostics.CodeAnalysis;

namespace Belvara.UI.Models.Operations;

[SuppressMessage("ReSharper", "CollectionNeverUpdated.Global", Justification = "This is a contract for the UI, not settable")]
public class OperationDirectory : OperationTreeNode
{
  public List<OperationDirectory> Directories { get; set; } = [];
  public List<Operation> Operations { get; set; } = [];
  public List<OperationCollection> OperationCollections { get; set; } = [];
}
