/*
 * Client callbacks for messages and state changes of operations invoked within an operation
 * collection.
 */
using Belvara.UI.Models.Operations;

namespace Belvara.UI.ClientServices;

public interface IOperationCollectionInvokerClientService
{
    void OnInvokerMessage(OperationCollectionOperationInvokerMessage message);

    void OnInvokerStateChange(OperationCollectionOperationStateChangeEvent data);
}
