/*
 * Asks for an invoker for the collection at Path, flagging a temporary-directory collection.
 */
namespace Belvara.UI.Models.Operations;

public class OperationCollectionCreateInvokerRequest
{
  public string Path { get; set; } = string.Empty;
  
	public bool IsTemporaryDirectoryCollection { get; set; }
}
