/*
 * An operation inside a collection, with its collection-relative path and a load-failure flag.
 */
namespace Belvara.UI.Models.Operations;

public class OperationCollectionOperation : Operation
{
  public string CollectionRelativePathWithoutExtension { get; set; } = string.Empty;

  public bool FailedToLoad { get; set; }
}
