/*
 * Exposes a typed invoker factory as IOperationInvokerFactoryAdapter, keyed by the factory's Name.
 * NewInvoker casts the untyped operation and tracer to the factory's generic types, awaits the
 * typed factory, and wraps the result in an InvokerAdapter whose TInvokerState sets which state
 * class CreateInvokerState builds. A wrong operation or tracer type faults the returned task with
 * InvalidCastException before the factory runs.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Belvara.Core.Api.Tracing;
using Belvara.Data.Api.Models;
using Belvara.Infra.Api.Adapters;

namespace Belvara.Core.Api.Invoker;

public class OperationInvokerFactoryAdapter<TOperationDetails, TInvoker, TRequest, TInvokerEventTracer, TInvokerState>(
    IOperationInvokerFactory<TOperationDetails, TInvoker, TRequest, TInvokerEventTracer> factory)
    : IOperationInvokerFactoryAdapter
    where TOperationDetails : new()
    where TInvoker : IInvoker<TRequest>
    where TRequest : new()
    where TInvokerEventTracer : InvokerEventTracer
    where TInvokerState : Invoker.State.OperationInvokerState, new()
{
    public string Key => factory.Name;

    public Type OperationDetailsType => typeof(TOperationDetails);
    
    public Type RequestType => typeof(TRequest);

    public async Task<IInvokerAdapter> NewInvoker(IOperationWithDetail operationContent,
        InvokerEventTracer invokerEventTracer, CancellationToken cancellationToken)
    {
        return new InvokerAdapter<TRequest, TInvokerState>(
            await factory.NewInvoker((IOperationWithDetail<TOperationDetails, TRequest>)operationContent, (TInvokerEventTracer)invokerEventTracer,
                cancellationToken));
    }
}
