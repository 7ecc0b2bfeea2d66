/*
 * Extends OperationInvoker so that an operation's script runs before requests are sent. The
 * IInvokerScriptApi members let the adapter call into the script engine, and each one forwards to
 * _scriptRunner. The adapter gets this instance in SetInvokerAdapter. OnStart then prepares the
 * adapter's script support and runs the script before the base start logic.
 */
using Belvara.Common;
using Belvara.Core.Api.Invoker;
using Belvara.Core.Api.Scripting;
using Belvara.Core.Models.StatusMessages;
using Belvara.Core.Operations;
using Belvara.Core.Resources;
using Belvara.Core.Scripting;
using Belvara.Core.StatusMessages;
using Belvara.Core.Tracing;
using Belvara.Data.Api;
using Belvara.Data.Api.Models;

namespace Belvara.Core.Invoker;

public class ScriptOperationInvoker : OperationInvoker, IInvokerScriptApi
{
  private readonly OperationScriptApi _scriptApi;
  private readonly OperationScriptRunner _scriptRunner;

  public ScriptOperationInvoker(
    IServiceProvider sp,
    InvokerInstanceId id,
    IOperationWithDetail operation,
    EventTracer eventTracer,
    OperationEvents operationEvents,
    OperationService operationService,
    OperationScriptRunner scriptRunner,
    StatusMessageService statusMessageService,
    CancellationToken cancellationToken)
    : base(id, operation, eventTracer, sp, operationEvents, operationService, statusMessageService, cancellationToken)
  {
    _scriptRunner = scriptRunner;
    // Script-side messages reach MessageReceived, so they join the invoker's message stream and
    // state. The runner stops on the same token.
    _scriptApi = OperationScriptApi.Create(sp, MessageReceived, cancellationToken);
    _scriptRunner.AddApi(_scriptApi);
    _scriptRunner.CancelWith(cancellationToken);
  }

  public object? ParseJsonToScriptItem(string json)
  {
    return _scriptRunner.ParseJsonToScriptItem(json);
  }

  public object? CreateScriptObject<TKey, TValue>(IReadOnlyDictionary<TKey, TValue> values)
  {
    return _scriptRunner.CreateScriptObject(values);
  }

  public object? CreateScriptByteArray(byte[] array)
  {
    return _scriptRunner.CreateScriptByteArray(array);
  }

  public void AddApi(object api)
  {
    _scriptRunner.AddApi(api);
  }

  public Task InvokeCallbacks<T>(ScriptCallbackHolder<T> holder, T ctx)
  {
    // Callbacks are refused once the invocation is cancelled.
    CancellationToken.ThrowIfCancellationRequested();
    return _scriptRunner.InvokeCallbacks(holder, ctx);
  }

  public override async ValueTask DisposeAsync()
  {
    _scriptRunner.Dispose();
    await base.DisposeAsync();
  }

  internal override void SetInvokerAdapter(IInvokerAdapter invokerAdapter)
  {
    base.SetInvokerAdapter(invokerAdapter);
    // Runs after the base wiring, which this call needs because InvokerAdapter throws until it is
    // set.
    InvokerAdapter.SetInvokerScriptRunner(this);
  }

  protected override async Task OnStart()
  {
    var script = Operation.Script?.Content;
    // A null script goes straight to base.OnStart; whitespace-only content is still run.
    if (script is not null)
    {
      using (var statusMessage = StatusMessageService.InProgressDelayed(
               StatusMessageCategory.ResolvingScriptingModules,
               Strings.StatusMessage_Scripting_ResolvingModules_Running,
               Strings.StatusMessage_Scripting_ResolvingModules_Succeeded,
               Strings.StatusMessage_Scripting_ResolvingModules_Failed))
      using (EventTracer.PauseNonBelvaraEvents())
      {
        // The adapter prepares its script support before the script runs. Both steps happen under
        // the module-resolving status message while the tracer's events are paused.
        await InvokerAdapter.InitializeScript();
        await _scriptRunner.Run(script);
        statusMessage.Success();
      }
    }

    // The Sending state and the invocation status message come only after the script has finished.
    await base.OnStart();
  }
}
