/*
 * Builds invoker scopes from the injected service provider: one for a single operation path with
 * optional cancellation, and one for an operation collection.
 */
namespace Belvara.Core.Invoker;

public class InvokerScopeFactory(IServiceProvider serviceProvider)
{
  public InvokerScope CreateOperationInvokerScope(string operationPath, bool disableScripts, CancellationToken cancellationToken = default)
  {
    return new InvokerScope(operationPath, disableScripts, serviceProvider, cancellationToken);
  }

  public CollectionInvokerScope CreateOperationCollectionInvokerScope(string operationCollectionPath,
    bool isTemporaryDirectoryCollection)
  {
    return new CollectionInvokerScope(operationCollectionPath, isTemporaryDirectoryCollection, serviceProvider);
  }
}
