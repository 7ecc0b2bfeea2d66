/*
 * Drives one invocation through an IInvokerAdapter and keeps its InvokerState, status message and
 * history entry in step. The adapter is attached by SetInvokerAdapter after construction; until
 * then InvokerAdapter and InvokerState throw. Start runs OnStart and then the adapter. Requests go
 * out under _operationUpdateLock, the same lock taken when a changed operation is reloaded.
 * Complete, Cancel and the adapter's error listener end in OnCompleted, OnCancelled or OnFailed,
 * and each of these writes history and raises InvocationStateChanged.
 */
using Belvara.Common;
using Belvara.Common.Utils;
using Belvara.Core.Api.Invoker;
using Belvara.Core.Api.Invoker.State;
using Belvara.Core.Models.StatusMessages;
using Belvara.Core.Operations;
using Belvara.Core.Resources;
using Belvara.Core.StatusMessages;
using Belvara.Core.Tracing;
using Belvara.Data.Api.Models;
using Microsoft.Extensions.DependencyInjection;

namespace Belvara.Core.Invoker;

public class OperationInvoker : IAsyncDisposable
{
  private readonly IServiceProvider _serviceProvider;
  private readonly OperationEvents _operationEvents;
  private readonly OperationService _operationService;
  /// <summary>
  /// Guards Operation. Request sending and the reload in OnOperationChanged both take it, so a send
  /// never sees Operation replaced partway through.
  /// </summary>
  private readonly SimpleLock _operationUpdateLock = new();

  private IInvokerAdapter? _invokerAdapter;
  private OperationInvokerState? _invokerState;
  private InProgressStatusMessage? _statusMessage;
  private bool _disposed;
  /// <summary>
  /// Set by the first StoreInHistory call, so an invocation gets a single history entry whichever
  /// way it ends.
  /// </summary>
  private bool _storedInHistory;

  public OperationInvoker(
    InvokerInstanceId id,
    IOperationWithDetail operation,
    EventTracer eventTracer,
    IServiceProvider serviceProvider,
    OperationEvents operationEvents,
    OperationService operationService,
    StatusMessageService statusMessageService,
    CancellationToken cancellationToken)
  {
    Operation = operation;
    EventTracer = eventTracer;
    Id = id.Id;

    _serviceProvider = serviceProvider;
    _operationEvents = operationEvents;
    _operationService = operationService;
    CancellationToken = cancellationToken;
    StatusMessageService = statusMessageService;

    // Tracer messages take the same path as adapter messages.
    EventTracer.SetMessageListeners(MessageReceived, MessageReceived);
    _operationEvents.OperationChanged += OnOperationChanged;
    _operationEvents.OperationDeleted += OnOperationDeleted;
  }

  protected int Id { get; }
  public event EventHandler<MessageEventArgs>? ReceivedMessage;
  public event EventHandler<OperationStateChangedEventArgs>? InvocationStateChanged;

  public OperationInvokerState InvokerState
  {
    get => _invokerState ?? throw new InvalidOperationException("InvokerState not yet initialized");
    private set => _invokerState = value;
  }

  protected EventTracer EventTracer { get; }
  protected IOperationWithDetail Operation { get; private set; }
  protected StatusMessageService StatusMessageService { get; private set; }
  protected CancellationToken CancellationToken { get; }
  protected IInvokerAdapter InvokerAdapter
  {
    get => _invokerAdapter ?? throw new InvalidOperationException("InvokerAdapter not yet initialized");
    private set => _invokerAdapter = value;
  }

  public async Task Start()
  {
    CancellationToken.ThrowIfCancellationRequested();
    await OnStart();

    CancellationToken.ThrowIfCancellationRequested();
    await InvokerAdapter.Start();
  }

  /// <summary>
  /// Unlike the other steps, this does not check the token, because InvokerScope cancels the token
  /// before calling it.
  /// </summary>
  public async Task Cancel()
  {
    await InvokerAdapter.Cancel();
    await OnCancelled();
  }

  public async Task Complete()
  {
    CancellationToken.ThrowIfCancellationRequested();
    await InvokerAdapter.Complete();
    // OnCompleted runs only after the adapter's Complete has returned and the token is still not
    // cancelled.
    CancellationToken.ThrowIfCancellationRequested();
    await OnCompleted();
  }

  public async Task SendRequest(int i)
  {
    using var _ = await _operationUpdateLock.AcquireAsync(CancellationToken);
    CancellationToken.ThrowIfCancellationRequested();
    // i indexes Operation.Requests as it stands when the lock is taken.
    await SendRequest(Operation.Requests[i]);
  }

  public async Task<bool> SendAllRequests()
  {
    if (CancellationToken.IsCancellationRequested) return false;
    // The lock is held across the whole loop, so all requests come from one version of Operation.
    using var _ = await _operationUpdateLock.AcquireAsync(CancellationToken);
    foreach (var request in Operation.Requests)
    {
      if (CancellationToken.IsCancellationRequested) return false;

      // Stops at the first request the adapter reports as not sent. For example, with three
      // requests and the second returning false, the third is skipped and false is returned.
      if (!await SendRequest(request)) return false;
    }
    return true;
  }

  public virtual async ValueTask DisposeAsync()
  {
    if (_disposed) return;
    _disposed = true;

    _operationEvents.OperationChanged -= OnOperationChanged;
    _operationEvents.OperationDeleted -= OnOperationDeleted;

    // If no terminal state was reached, the run is recorded as Failed; otherwise the guard in
    // StoreInHistory makes this do nothing.
    await StoreInHistory(HistoryEntryState.Failed);
    await _operationUpdateLock.DisposeAsync();

    if (_invokerAdapter is not null) await DisposableUtil.DisposeAsNeeded(_invokerAdapter);
    _statusMessage?.Dispose();
  }

  internal virtual void SetInvokerAdapter(IInvokerAdapter invokerAdapter)
  {
    InvokerAdapter = invokerAdapter;
    invokerAdapter.SetMessageListener(MessageReceived);
    // Adapter errors end the invocation through OnFailed.
    invokerAdapter.SetErrorListener(OnFailed);

    // InvokerState exists from here on; SetState called before this point would throw.
    InvokerState = invokerAdapter.CreateInvokerState();
  }

  protected void MessageReceived(InvokerMessage msg)
  {
    ReceivedMessage?.Invoke(this, new MessageEventArgs(msg));
    // Messages that arrive before the adapter is set are forwarded but not kept in the state.
    _invokerState?.AddInvokerMessage(msg);
  }

  /// <summary>
  /// Sets Sending and opens the status message that OnCompleted, OnCancelled or OnFailed later
  /// closes.
  /// </summary>
  protected virtual Task OnStart()
  {
    if (CancellationToken.IsCancellationRequested) return Task.CompletedTask;

    SetState(OperationInvocationState.Sending);

    _statusMessage = StatusMessageService.InProgress(
      new StatusMessageCategoryId(StatusMessageCategory.InvokingOperation, Id),
      Strings.StatusMessage_OperationInvocation_Running,
      Strings.StatusMessage_OperationInvocation_Completed,
      Strings.StatusMessage_OperationInvocation_Failed);

    return Task.CompletedTask;
  }

  protected async Task OnCompleted()
  {
    await EventTracer.StopListeningAndFlushEvents();
    await StoreInHistory(HistoryEntryState.Completed);

    _statusMessage?.Success();

    SetState(OperationInvocationState.Completed);
  }

  protected async Task OnCancelled()
  {
    await EventTracer.StopListeningAndFlushEvents();
    await StoreInHistory(HistoryEntryState.Cancelled);

    // A cancelled run closes its status message as a success, using the cancelled text.
    _statusMessage?.Success(Strings.StatusMessage_OperationInvocation_Cancelled);

    SetState(OperationInvocationState.Cancelled);
  }

  protected async Task OnFailed()
  {
    await EventTracer.StopListeningAndFlushEvents();
    await StoreInHistory(HistoryEntryState.Failed);

    _statusMessage?.Fail();

    SetState(OperationInvocationState.Failed);
  }

  private Task<bool> SendRequest(object request)
  {
    return InvokerAdapter.SendRequest(request);
  }

  private async void OnOperationDeleted(object? sender, DataEventArgs<string> e)
  {
    // Deleting the operation being run cancels this invocation.
    if (e.Data == Operation.Path) await Cancel();
  }

  private async void OnOperationChanged(object? sender, DataEventArgs<IOperation> e)
  {
    if (e.Data.Path != Operation.Path) return;

    using var _ = _operationUpdateLock.Acquire();
    // Replaces Operation with a freshly loaded copy, so later sends use the updated requests.
    Operation = await _operationService.LoadOperationForInvocation(Operation.Path);
  }

  private async Task StoreInHistory(HistoryEntryState state)
  {
    if (_storedInHistory) return;
    _storedInHistory = true;

    var histService = _serviceProvider.GetRequiredService<History.HistoryService>();
    // Uses the messages gathered so far, or an empty list if the state was never created.
    await histService.CreateEntry(Operation, state, _invokerState?.InvokerMessages ?? []);
  }

  private void SetState(OperationInvocationState state)
  {
    InvokerState.InvocationState = state;

    InvocationStateChanged?.Invoke(this, new OperationStateChangedEventArgs(state));
  }
}
