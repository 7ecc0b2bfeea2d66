/*
 * Manages running operation invocations for the UI, keyed by generated ids. CreateInvoker builds
 * an invoker scope, stores it in a dictionary, and forwards its messages to the client tagged with
 * that id; every later call looks the scope up by id. Start and SendRequest drive the scope.
 * SendAllRequestsAndComplete, Complete, Cancel and any failure remove and dispose it.
 */
using Belvara.Core.Api.Subscription;
using Belvara.Core.Invoker;
using Belvara.Data.Api.Models;
using Belvara.UI.ClientServices;
using Belvara.UI.Models.Operations;
using Belvara.UI.Resources;
using Microsoft.Extensions.Logging;

namespace Belvara.UI.Invoker;

public class InvokerUiService(IInvokerClientService invokerClientService, InvokerScopeFactory invokerScopeFactory, ISubscriptionPlanService subscriptionService, ILogger<InvokerUiService> logger)
{
  private readonly IInvokerClientService _invokerClientService = invokerClientService;
  private readonly InvokerScopeFactory _invokerScopeFactory = invokerScopeFactory;
  private readonly ISubscriptionPlanService _subscriptionService = subscriptionService;
  private readonly ILogger<InvokerUiService> _logger = logger;

  /// <summary>
  /// Open scopes by invoker id; an entry lives from CreateInvoker until CleanInvokerScope removes
  /// and disposes it.
  /// </summary>
  private readonly Dictionary<Guid, InvokerScope> _invokerScopes = [];

  public Guid CreateInvoker(string operationPath)
  {
    // A further concurrent invoker needs a paid plan. With no open scope the check is skipped;
    // with one or more open, EnsurePaidPlan is called before a new scope is created.
    if (_invokerScopes.Count > 0)
    {
      _subscriptionService.EnsurePaidPlan(Strings.Feature_ParallelOperationInvocation);
    }

    var invokerId = Guid.NewGuid();
    var invokerScope = _invokerScopeFactory.CreateOperationInvokerScope(operationPath, false, default);

    _invokerScopes.Add(invokerId, invokerScope);

    var onReceivedMessage = NewMessageListener(invokerId);
    // The listener captures invokerId, so every message sent to the client identifies its invoker.
    invokerScope.ReceivedMessage += (_, e) => onReceivedMessage(e.Message);

    return invokerId;
  }

  public Task Start(Guid invokerId)
  {
    return WithInvokerScope(invokerId, async invokerScope =>
    {
      await invokerScope.Initialize();
      await invokerScope.Start();
    });
  }

  public Task SendRequest(SendRequest arg)
  {
    return WithInvokerScope(arg.InvokerId, invokerScope => invokerScope.SendRequest(arg.RequestIndex));
  }

  public async Task SendAllRequestsAndComplete(Guid invokerId)
  {
    await WithInvokerScope(invokerId, invokerScope => invokerScope.SendAllRequestsAndComplete());
    // Cleanup runs after the call. If an error path already removed the scope, this finds nothing
    // and does nothing.
    await CleanInvokerScope(invokerId);
  }

  public async Task Cancel(Guid invokerId)
  {
    await WithInvokerScope(invokerId, invokerScope => invokerScope.Cancel());
    await CleanInvokerScope(invokerId);
  }

  public async Task Complete(Guid invokerId)
  {
    await WithInvokerScope(invokerId, invokerScope => invokerScope.Complete());
    await CleanInvokerScope(invokerId);
  }

  private Action<Data.Api.Models.InvokerMessage> NewMessageListener(Guid invokerId)
  {
    return (msg) => _invokerClientService.OnMessage(new Models.Operations.InvokerMessage { Body = msg, InvokerId = invokerId });
  }

  private async Task WithInvokerScope(Guid invokerId, Func<InvokerScope, Task> func)
  {
    // An unknown or already cleaned-up id is only logged, and the call completes normally.
    if (_invokerScopes.TryGetValue(invokerId, out var invokerScope) == false)
    {
      _logger.LogWarning("Could not find invoker scope");
      return;
    }

    try
    {
      await func(invokerScope);
    }
    catch (OperationCanceledException exception) when (exception.CancellationToken == invokerScope.CancellationToken)
    {
      // Cancellation from the scope's own token counts as a normal end: the scope is disposed and
      // the exception is swallowed.
      await CleanInvokerScope(invokerId);
    }
    catch
    {
      // Any other failure disposes the scope before rethrowing, so its id no longer resolves to a
      // scope.
      await CleanInvokerScope(invokerId);
      throw;
    }
  }

  private async Task CleanInvokerScope(Guid invokerId)
  {
    // Removing before disposing makes a second cleanup for the same id a no-op.
    if (_invokerScopes.Remove(invokerId, out var invokerScope))
    {
      await invokerScope.DisposeAsync();
    }
  }
}
