/*
 * Declares the typed factory that builds an invoker for an operation, and its untyped adapter
 * form. NewInvoker receives the operation, an InvokerEventTracer and a cancellation token;
 * OperationDetailsType and RequestType tell which generic types the untyped operation must match.
 * TInvoker must implement IInvoker for the same TRequest.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Belvara.Core.Api.Tracing;
using Belvara.Data.Api.Models;
using Belvara.Infra.Api.Adapters;

namespace Belvara.Core.Api.Invoker;

public interface IOperationInvokerFactoryAdapter: IAdapter<string>
{
    Type OperationDetailsType { get; }

    Type RequestType { get; }

    Task<IInvokerAdapter> NewInvoker(IOperationWithDetail operation, InvokerEventTracer invokerEventTracer, CancellationToken cancellationToken);
}

public interface IOperationInvokerFactory<TOperationOptions, TInvoker, TRequest, in TInvokerEventTracer>
    where TOperationOptions : new()
    where TInvoker : IInvoker<TRequest>
    where TRequest : new()
    where TInvokerEventTracer : InvokerEventTracer
{
    string Name { get; }

    Task<TInvoker> NewInvoker(IOperationWithDetail<TOperationOptions, TRequest> operation,
        TInvokerEventTracer invokerEventTracer, CancellationToken cancellationToken);
}
