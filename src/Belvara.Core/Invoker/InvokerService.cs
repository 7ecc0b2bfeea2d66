/*
 * Creates the per-invocation pieces for InvokerScope. The EventTracer and the invoker adapter are
 * both found by the operation's InvokerName. The OperationInvoker itself is built either plain or
 * script-capable.
 */
using Belvara.Common.Utils;
using Belvara.Core.Api.Invoker;
using Belvara.Core.Api.Scripting;
using Belvara.Core.Api.Subscription;
using Belvara.Core.Api.Tracing;
using Belvara.Core.Tracing;
using Belvara.Data.Api.Models;
using Belvara.Infra.Adapters;

namespace Belvara.Core.Invoker;

public class InvokerService(
  AdapterProvider<string, IOperationInvokerFactoryAdapter> operationFactoryAdapter,
  AdapterProvider<string, IInvokerTracerFactoryAdapter> invokerTracerFactoryAdapter,
  IServiceProvider serviceProvider,
  ISubscriptionPlanService subscriptionPlanService)
{
  /// <summary>
  /// Built once per type. The four typed arguments are passed directly, and serviceProvider is
  /// passed for the rest of the constructor's parameters.
  /// </summary>
  private static readonly ActivatorUtils.ObjectFactory<OperationInvoker, InvokerInstanceId, IOperationWithDetail, EventTracer, CancellationToken> OperationInvokerFactory =
    ActivatorUtils.CreateFactory<OperationInvoker, InvokerInstanceId, IOperationWithDetail, EventTracer, CancellationToken>();

  private static readonly ActivatorUtils.ObjectFactory<ScriptOperationInvoker, InvokerInstanceId, IOperationWithDetail, EventTracer, CancellationToken> ScriptOperationInvokerFactory =
    ActivatorUtils.CreateFactory<ScriptOperationInvoker, InvokerInstanceId, IOperationWithDetail, EventTracer, CancellationToken>();

  public EventTracer CreateTracer(IOperationWithDetail operation)
  {
    return new EventTracer(invokerTracerFactoryAdapter.GetRequiredAdapter(operation.InvokerName)
      .NewInvokerTracer(operation));
  }

  public OperationInvoker CreateInvoker(int id, IOperationWithDetail operation, EventTracer eventTracer,
    bool disableScripts, CancellationToken cancellationToken)
  {
    // Scripts are used only if they are not disabled, a paid plan exists and the script has
    // non-whitespace content. For example, a paid plan with script content "  " still gets the
    // plain OperationInvoker.
    var factory = disableScripts || !subscriptionPlanService.HasPaidPlan() || string.IsNullOrWhiteSpace(operation.Script?.Content)
      ? OperationInvokerFactory
      : ScriptOperationInvokerFactory;

    return factory(serviceProvider, new InvokerInstanceId(id), operation, eventTracer, cancellationToken);
  }

  public async Task InitializeInvokerAdapter(OperationInvoker invoker, IOperationWithDetail operation, EventTracer eventTracer,
    CancellationToken cancellationToken = default)
  {
    // Looked up by the same InvokerName as the tracer adapter, and given that tracer's
    // InvokerEventTracer.
    var adapter = await operationFactoryAdapter.GetRequiredAdapter(operation.InvokerName)
      .NewInvoker(operation, eventTracer.InvokerEventTracer, cancellationToken);

    // Hands the adapter to the invoker, which wires the adapter's listeners and creates
    // InvokerState from it.
    invoker.SetInvokerAdapter(adapter);
  }
}
