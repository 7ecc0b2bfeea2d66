/*
 * Adapts a typed operation hook to an untyped interface, selected by invoker name, so callers can
 * hold plain IOperationWithDetail values. Each method casts every operation it receives to
 * IOperationWithDetail<TOperationDetails, TRequest> and forwards it to the matching hook method.
 * The hook's task, including the bool from move and duplicate, is returned unchanged.
 */
using Belvara.Data.Api.Models;
using Belvara.Infra.Api.Adapters;

namespace Belvara.Data.Api.StorageHooks;

public interface IOperationStorageHookAdapter : IAdapter<string>
{
    Task OperationLoaded(IOperationWithDetail operation);

    Task PrepareOperationForSave(IOperationWithDetail operation);

    Task PrepareOperationForDeletion(IOperationWithDetail operation);

    Task<bool> OperationMoved(IOperationWithDetail oldOperation, IOperationWithDetail newOperation);

    Task<bool> OperationDuplicated(IOperationWithDetail sourceOperation, IOperationWithDetail targetOperation);
}

public class OperationStorageHookAdapter<TOperationDetails, TRequest>(IOperationStorageHook<TOperationDetails, TRequest> hook)
    : IOperationStorageHookAdapter
    where TOperationDetails : new()
    where TRequest : new()
{
    /// <summary>
    /// The key is the invoker name; AddOperationStorageHook registers one adapter per call, all
    /// under IOperationStorageHookAdapter.
    /// </summary>
    public string Key => hook.InvokerName;

    public Task OperationLoaded(IOperationWithDetail operation)
    {
        // Throws InvalidCastException if the operation does not implement IOperationWithDetail
        // with this adapter's type arguments.
        return hook.OperationLoaded((IOperationWithDetail<TOperationDetails, TRequest>)operation);
    }

    public Task PrepareOperationForSave(IOperationWithDetail operation)
    {
        return hook.PrepareOperationForSave((IOperationWithDetail<TOperationDetails, TRequest>)operation);
    }

    public Task PrepareOperationForDeletion(IOperationWithDetail operation)
    {
        return hook.PrepareOperationForDeletion((IOperationWithDetail<TOperationDetails, TRequest>)operation);
    }

    public Task<bool> OperationMoved(IOperationWithDetail oldOperation, IOperationWithDetail newOperation)
    {
        // Both operations are cast first, so if either cast fails the exception is thrown before
        // the hook runs.
        return hook.OperationMoved((IOperationWithDetail<TOperationDetails, TRequest>)oldOperation, (IOperationWithDetail<TOperationDetails, TRequest>)newOperation);
    }

    public Task<bool> OperationDuplicated(IOperationWithDetail sourceOperation, IOperationWithDetail targetOperation)
    {
        return hook.OperationDuplicated((IOperationWithDetail<TOperationDetails, TRequest>)sourceOperation, (IOperationWithDetail<TOperationDetails, TRequest>)targetOperation);
    }
}
