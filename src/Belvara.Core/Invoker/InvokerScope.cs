/*
 * Runs one operation end to end inside its own dependency-injection scope. Initialize loads the
 * operation, runs its importer when ImportStreamId is set, then builds an EventTracer and an
 * OperationInvoker and attaches the invoker adapter. Start, SendRequest,
 * SendAllRequestsAndComplete and Complete then drive that invoker, and every call that touches it
 * goes through _taskScheduler.Run. Cancellation from the caller's token, from Cancel or from
 * DisposeAsync flows through _cts. Invoker state changes are re-raised as StateChanged, and
 * terminal states also raise Done.
 */
using Belvara.Common;
using Belvara.Core.Api.Invoker;
using Belvara.Core.Api.Invoker.State;
using Belvara.Core.Importer;
using Belvara.Core.Operations;
using Belvara.Core.Tracing;
using Belvara.Data.Api.Models;
using Belvara.Data.Exceptions;
using Microsoft.Extensions.DependencyInjection;

namespace Belvara.Core.Invoker;

public sealed class InvokerScope : IAsyncDisposable
{
  /// <summary>
  /// Shared by all scopes; Interlocked.Increment gives each new scope a distinct InvokerId, the
  /// first being 1.
  /// </summary>
  private static int _idCounter;
  private readonly string _operationPath;
  private readonly bool _disableScripts;

  private readonly AsyncServiceScope _serviceScope;
  private readonly SingleThreadTaskScheduler _taskScheduler = new();
  private readonly CancellationTokenSource _cts;
  private readonly CancellationTokenRegistration _cancellationTokenRegistration;

  private EventTracer? _eventTracer;
  private OperationInvoker? _invoker;
  private IOperationWithDetail? _operation;
  private bool _disposed;

  public InvokerScope(string operationPath, bool disableScripts,
    IServiceProvider serviceProvider, CancellationToken cancellationToken = default)
  {
    _operationPath = operationPath;
    _disableScripts = disableScripts;

    _serviceScope = serviceProvider.CreateAsyncScope();

    // When the caller's token fires, Cancel runs, so the invoker is told to cancel as well as the
    // linked token being cancelled.
    _cancellationTokenRegistration = cancellationToken.Register(() => { _ = Cancel(); });
    _cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
    CancellationToken = _cts.Token;

    InvokerId = Interlocked.Increment(ref _idCounter);
  }

  public event EventHandler<MessageEventArgs>? ReceivedMessage;
  public event EventHandler<OperationStateChangedEventArgs>? StateChanged;
  public event EventHandler<OperationStateChangedEventArgs>? Done;

  public CancellationToken CancellationToken { get; }

  public IOperationWithDetail Operation =>
    _operation ?? throw new InvalidOperationException("Initialization not done yet");

  private OperationInvoker Invoker =>
    _invoker ?? throw new InvalidOperationException("Invoker not yet initialized");

  public OperationInvokerState OperationState => Invoker.InvokerState;

  public int InvokerId { get; }

  public async Task Initialize()
  {
    var operationService = _serviceScope.ServiceProvider.GetRequiredService<OperationService>();
    try
    {
      _operation = await operationService.LoadOperationForInvocation(_operationPath);
    }
    catch (LoadOperationException)
    {
      // A load failure is reported as Failed, so Done fires before the exception reaches the
      // caller.
      SetState(OperationInvocationState.Failed);
      throw;
    }

    // Each cancellation check ends Initialize early and can leave _invoker unset; the later steps
    // check the same token before they touch Invoker.
    if (CancellationToken.IsCancellationRequested) return;

    if (_operation.ImportStreamId.HasValue)
    {
      var importerService = _serviceScope.ServiceProvider.GetRequiredService<ImporterService>();

      await importerService.RunImporterForInvocation(_operation.ImportStreamId.Value);
    }

    if (CancellationToken.IsCancellationRequested) return;

    var invokerService = _serviceScope.ServiceProvider.GetRequiredService<InvokerService>();
    await _taskScheduler.Run(async () =>
    {
      if (CancellationToken.IsCancellationRequested) return;

      _eventTracer = invokerService.CreateTracer(_operation);
      _eventTracer.StartListeningToEvents();

      _invoker = invokerService.CreateInvoker(InvokerId, _operation, _eventTracer, _disableScripts, CancellationToken);
      _invoker.ReceivedMessage += (_, args) => ReceivedMessage?.Invoke(this, args);
      // Invoker state changes pass through SetState, so scope listeners get them with this scope
      // as sender.
      _invoker.InvocationStateChanged += (_, args) => SetState(args.State);

      // Must finish before Start, since the invoker's InvokerAdapter and InvokerState are only set
      // here.
      await invokerService.InitializeInvokerAdapter(_invoker, _operation, _eventTracer, CancellationToken);
    });
  }

  public async Task Run()
  {
    if (CancellationToken.IsCancellationRequested) return;

    await Initialize();
    await Start();
    await SendAllRequestsAndComplete();
  }

  public Task Start()
  {
    if (CancellationToken.IsCancellationRequested) return Task.CompletedTask;
    return _taskScheduler.Run(() => Invoker.Start());
  }

  public async Task Cancel()
  {
    // After disposal the token source and scheduler are gone, so Cancel returns without doing
    // anything.
    if (_disposed) return;

    await _cts.CancelAsync();

    await _taskScheduler.Run(() =>
    {
      // _invoker is still null when cancellation arrives before or during Initialize; in that case
      // only the token is cancelled.
      if (_invoker is not null) return _invoker.Cancel();
      return Task.CompletedTask;
    });
  }

  public Task Complete()
  {
    if (CancellationToken.IsCancellationRequested) return Task.CompletedTask;
    return _taskScheduler.Run(() => Invoker.Complete());
  }

  public Task SendRequest(int i)
  {
    if (CancellationToken.IsCancellationRequested) return Task.CompletedTask;
    return _taskScheduler.Run(() => Invoker.SendRequest(i));
  }

  public Task SendAllRequestsAndComplete()
  {
    return _taskScheduler.Run(async () =>
    {
      if (CancellationToken.IsCancellationRequested) return;
      // Complete runs only if every request was sent and no cancellation came in meanwhile; a
      // false from SendAllRequests skips it.
      if (await Invoker.SendAllRequests() && !CancellationToken.IsCancellationRequested)
        await Invoker.Complete();
    });
  }

  public async ValueTask DisposeAsync()
  {
    if (_disposed) return;
    _disposed = true;

    // Cancelling first lets in-flight work see cancellation before the tracer, invoker and service
    // scope it uses are disposed.
    await _cts.CancelAsync();
    await (_eventTracer?.DisposeAsync() ?? ValueTask.CompletedTask);
    await (_invoker?.DisposeAsync() ?? ValueTask.CompletedTask);
    await _serviceScope.DisposeAsync();
    _cts.Dispose();
    await _cancellationTokenRegistration.DisposeAsync();
    _taskScheduler.Dispose();
  }

  private void SetState(OperationInvocationState state)
  {
    var args = new OperationStateChangedEventArgs(state);
    StateChanged?.Invoke(this, args);
    // Every state goes to StateChanged; only Completed, Cancelled and Failed also raise Done.
    switch (args.State)
    {
      case OperationInvocationState.Completed:
      case OperationInvocationState.Cancelled:
      case OperationInvocationState.Failed:
        Done?.Invoke(this, args);
        break;
    }
  }
}
