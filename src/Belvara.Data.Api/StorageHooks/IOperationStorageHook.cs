/*
 * Typed callbacks for one invoker's operations: after loading, before saving, before deletion, and
 * on move and duplication. The move and duplicate callbacks receive both operations and return a
 * bool.
 */
using Belvara.Data.Api.Models;

namespace Belvara.Data.Api.StorageHooks;

public interface IOperationStorageHook<TOperationDetails, TRequest> where TOperationDetails : new() where TRequest : new()
{
    string InvokerName { get; }

    Task OperationLoaded(IOperationWithDetail<TOperationDetails, TRequest> operation);

    Task PrepareOperationForSave(IOperationWithDetail<TOperationDetails, TRequest> operation);

    Task PrepareOperationForDeletion(IOperationWithDetail<TOperationDetails, TRequest> operation);

    Task<bool> OperationMoved(IOperationWithDetail<TOperationDetails, TRequest> oldOperation, IOperationWithDetail<TOperationDetails, TRequest> newOperation);

    Task<bool> OperationDuplicated(IOperationWithDetail<TOperationDetails, TRequest> sourceOperation, IOperationWithDetail<TOperationDetails, TRequest> targetOperation);
}
