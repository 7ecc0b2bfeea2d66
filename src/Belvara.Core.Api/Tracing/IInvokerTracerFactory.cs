using Belvara.Data.Api.Models;
using Belvara.Infra.Api.Adapters;

namespace Belvara.Core.Api.Tracing;

/// <summary>
/// Flags that will mark the event type differently, when displaying tracing events.
/// </summary>
[Flags]
public enum EventTypeTracingFlags
{
    /// <summary>
    /// The event should be logged (displayed as a log event).
    /// </summary>
    Logged = 1 << 0,

    /// <summary>
    /// The event should be hidden (is not displayed at all).
    /// </summary>
    Hidden = 1 << 1,

    /// <summary>
    /// The event has a meta event, which could be another meta event or something else. GRPC has "Headers" with this flag.
    /// </summary>
    HasMetaEvent = 1 << 2,

    /// <summary>
    /// The event is timed and has a start and end time (duration).
    /// </summary>
    Timed = 1 << 3,

    /// <summary>
    /// The event is timed but has only one point in time.
    /// </summary>
    TimedPointInTime = 1 << 4,
}

/// <summary>
/// This is a adapter based interface, to support providing adapters in plugins. This makes it possible
/// to import specific adapters that are available in the current app version if a plugin was more recently updated.
/// </summary>
public interface IInvokerTracerFactoryAdapter : IAdapter<string>
{
    /// <summary>
    /// Creates a tracer.
    /// </summary>
    /// <param name="operation">The operation to trace.</param>
    /// <returns>A tracer.</returns>
    InvokerEventTracer NewInvokerTracer(IOperationWithDetail operation);
}

/// <summary>
/// The tracer factory that has stronger typing for typed invoker tracers.
/// Either implement this interface or <see cref="IInvokerTracerFactoryAdapter"/>.
/// </summary>
public interface IInvokerTracerFactory<out TInvokerTracer, TOperationOptions, TRequest>
    where TInvokerTracer : InvokerEventTracer
    where TOperationOptions : new()
    where TRequest : new()
{
    /// <summary>
    /// The friendly name of this tracer. This is used for referencing this tracer in the invoker.
    /// This should be the same as <see cref="IInvoker{TOperationDetails,TRequest,TCtx,TReadStreamResponse,TInvokerTracer}.InvokerName"/>.
    /// </summary>
    string Name { get; }

    /// <summary>
    /// Creates a tracer.
    /// </summary>
    /// <param name="operation">The operation to trace.</param>
    /// <returns>A tracer.</returns>
    TInvokerTracer NewInvokerTracer(IOperationWithDetail<TOperationOptions, TRequest> operation);
}
