/*
 * A collection together with detailed entries for its operations and a directory path.
 */
namespace Belvara.UI.Models.Operations;

public class OperationCollectionWithDetails : OperationCollection
{
  public IReadOnlyCollection<OperationCollectionOperation> OperationDetails { get; set; } = [];

  public string DirectoryPath { get; set; } = string.Empty;
}
