/*
 * Tree node for a collection, listing its operations as strings.
 */
namespace Belvara.UI.Models.Operations;

public class OperationCollection : OperationTreeNode
{
  public IReadOnlyCollection<string> Operations { get; set; } = [];
}
