/*
 * Runs every operation of a loaded operation collection one after another, each inside its own
 * invoker scope, under a single progress status message. Callers must await Initialize before Run,
 * because Run and Send use the loaded collection through a null-forgiving dereference. Send
 * disposes the previous invoker before creating the next, so at most one invoker is held in
 * _activeOperationInvoker at a time, and it re-raises that invoker's events tagged with the
 * operation's index and path. Cancel sets a flag that Run checks before each operation and also
 * cancels the invoker currently running.
 */
using Belvara.Core.Api.Invoker;
using Belvara.Core.Api.Subscription;
using Belvara.Core.Exceptions;
using Belvara.Core.Models.StatusMessages;
using Belvara.Core.Operations;
using Belvara.Core.Resources;
using Belvara.Core.StatusMessages;
using Belvara.Data.Api.Extensions;
using Belvara.Data.Exceptions;
using Belvara.Data.Models;
using Microsoft.Extensions.DependencyInjection;

namespace Belvara.Core.Invoker;

public class CollectionInvokerScope : IAsyncDisposable
{
    private static int _idCounter;

    /// <summary>
    /// Each instance takes the next value of the shared static counter atomically, so concurrent
    /// collection runs get distinct ids for their status message category.
    /// </summary>
    private readonly int _id = Interlocked.Increment(ref _idCounter);
    private readonly string _collectionPath;
    private readonly bool _isTemporaryDirectoryCollection;
    private readonly InvokerScopeFactory _invokerFactory;
    private readonly AsyncServiceScope _serviceScope;
    private readonly StatusMessageService _statusMessageService;

    private InvokerScope? _activeOperationInvoker;
    private OperationCollection? _collection;
    private InProgressStatusMessage? _statusMessage;
    /// <summary>
    /// Volatile because Cancel can set this flag from another thread while Run is looping.
    /// </summary>
    private volatile bool _cancelled;

    public CollectionInvokerScope(string collectionPath, bool isTemporaryDirectoryCollection, IServiceProvider serviceProvider)
    {
        // The plan check comes first, so if it throws, no service scope has been created that
        // would need disposing.
        var subscriptionPlanService = serviceProvider.GetRequiredService<ISubscriptionPlanService>();
        subscriptionPlanService.EnsurePaidPlan(Strings.Feature_OperationCollection);

        _collectionPath = collectionPath;
        _isTemporaryDirectoryCollection = isTemporaryDirectoryCollection;
        // The scope is owned by this object: Initialize resolves the collection service from it,
        // and DisposeAsync releases it last.
        _serviceScope = serviceProvider.CreateAsyncScope();
        _invokerFactory = serviceProvider.GetRequiredService<InvokerScopeFactory>();
        _statusMessageService = serviceProvider.GetRequiredService<StatusMessageService>();
    }

    public event EventHandler<OperationCollectionOperationMessageEventArgs>? OperationMessageReceived;

    public event EventHandler<OperationCollectionInvocationStateEventArgs>? OperationStateChanged;

    public async Task Initialize()
    {
        var operationCollectionService = _serviceScope.ServiceProvider.GetRequiredService<OperationCollectionService>();

        // Temporary-directory collections and regular ones go through different loaders on the
        // same service.
        _collection = _isTemporaryDirectoryCollection
            ? await operationCollectionService.LoadTemporaryDirectoryCollection(_collectionPath)
            : await operationCollectionService.Load(_collectionPath);
    }

    public async Task Run()
    {
        _statusMessage = _statusMessageService.InProgress(
            new StatusMessageCategoryId(StatusMessageCategory.RunningOperationCollection, _id),
            Strings.StatusMessage_OperationCollectionInvocation_Running,
            Strings.StatusMessage_OperationCollectionInvocation_Completed,
            Strings.StatusMessage_OperationCollectionInvocation_Failed);

        for (var index = 0; index < _collection!.Operations.Count; index++)
        {
            // Checked before each operation; an operation already running is stopped by Cancel
            // itself rather than by this check.
            if (_cancelled)
            {
                break;
            }

            // Shown one-based: with 3 operations, index 0 reports "1 of 3".
            _statusMessage.Update(Strings.StatusMessage_OperationCollectionInvocation_RunningXOfY, index + 1, _collection.Operations.Count);

            await Send(index);
        }

        // Also reached when the loop stops early because of cancellation.
        _statusMessage.Success();
    }

    public async Task Cancel()
    {
        _cancelled = true;

        // Only the running operation needs cancelling; the remaining ones are skipped by the flag
        // that Run checks.
        if (_activeOperationInvoker is not null)
        {
            await _activeOperationInvoker.Cancel();
        }

        // The null-conditional covers Cancel being called before Run has created the message.
        _statusMessage?.Success(Strings.StatusMessage_OperationCollectionInvocation_Cancelled);
    }

    public async ValueTask DisposeAsync()
    {
        if (_activeOperationInvoker is not null)
        {
            await _activeOperationInvoker.DisposeAsync();
            // Clearing the field stops a later Cancel from reaching an invoker that has already
            // been disposed.
            _activeOperationInvoker = null;
        }

        _statusMessage?.Dispose();

        await _serviceScope.DisposeAsync();
    }

    private async Task Send(int index)
    {
        // Releasing the previous operation's invoker here keeps only one invoker alive during a
        // run.
        if (_activeOperationInvoker is not null)
        {
            await _activeOperationInvoker.DisposeAsync();
        }

        var relOperationPath = _collection!.Operations[index];
        var absoluteOperationPath = _collection.ToAbsPath(relOperationPath);

        _activeOperationInvoker = _invokerFactory.CreateOperationInvokerScope(absoluteOperationPath, false);

        // Suppresses the per-operation status messages for this invoker's id, so only the
        // collection's message is shown; the finally block lifts the suppression even if Run
        // throws.
        var ignoredInvokerStatusMessages = _statusMessageService.Ignore(StatusMessageCategory.InvokingOperation, _activeOperationInvoker.InvokerId);
        try
        {
            // The handlers capture index and path, so subscribers can tell which operation in the
            // collection produced each message or state change.
            _activeOperationInvoker.ReceivedMessage += (_, e) => { OperationMessageReceived?.Invoke(this, new OperationCollectionOperationMessageEventArgs(index, absoluteOperationPath, e)); };
            _activeOperationInvoker.StateChanged += (_, e) => { OperationStateChanged?.Invoke(this, new OperationCollectionInvocationStateEventArgs(index, absoluteOperationPath, e.State)); };

            try
            {
                // Cancellation is swallowed only when this collection was cancelled; other
                // cancellations propagate out of Run. A load failure skips to the next operation
                // instead.
                await _activeOperationInvoker.Run();
            }
            catch (OperationCanceledException) when (_cancelled)
            {
            }
            catch (LoadOperationException)
            {
                // Do not cancel the collection run.
            }
        }
        finally
        {
            ignoredInvokerStatusMessages?.Dispose();
        }
    }
}
