/*
 * Exposes a typed tracer factory as IInvokerTracerFactoryAdapter keyed by Name; NewInvokerTracer
 * casts the operation to the factory's detail and request types, throwing InvalidCastException on
 * mismatch, and returns the typed tracer as its InvokerEventTracer base.
 */
using Belvara.Data.Api.Models;
using Belvara.Infra.Api.Adapters;

namespace Belvara.Core.Api.Tracing;

public class InvokerTracerFactoryAdapter<TInvokerTracer, TOperationDetails, TRequest>(
    IInvokerTracerFactory<TInvokerTracer, TOperationDetails, TRequest> factory)
    : IInvokerTracerFactoryAdapter
    where TInvokerTracer : InvokerEventTracer
    where TOperationDetails : new()
    where TRequest : new()
{
    public string Key => factory.Name;

    public InvokerEventTracer NewInvokerTracer(IOperationWithDetail operation)
    {
        return factory.NewInvokerTracer((IOperationWithDetail<TOperationDetails, TRequest>)operation);
    }
}
