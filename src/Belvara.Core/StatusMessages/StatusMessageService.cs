using System.Collections.Concurrent;
using Belvara.Common;
using Belvara.Core.Models.StatusMessages;

namespace Belvara.Core.StatusMessages;

public class StatusMessageService
{
    /// <summary>
    /// Display success message for a specifc time.
    /// </summary>
    private static readonly TimeSpan SuccessRemoveDelay = TimeSpan.FromSeconds(4);

    /// <summary>
    /// Display errors a little longer than successes.
    /// </summary>
    private static readonly TimeSpan ErrorRemoveDelay = TimeSpan.FromSeconds(6);

    /// <summary>
    /// Default delay for showing in progress messages.
    /// </summary>
    private static readonly TimeSpan InProgressDefaultDelay = TimeSpan.FromSeconds(0.3);

    private readonly Dictionary<int, StatusMessage> _activeMessages = new();
    private readonly Dictionary<StatusMessageCategoryId, int> _activeMessageIdsByCategoryId = new();
    private readonly ConcurrentDictionary<StatusMessageCategoryId, bool> _ignoredCategoryIds = new();
    private readonly object _lock = new(); // Lock for manipulating _activeMessages and _activeMessageIdsByCategoryId

    private int _messageIdCounter;

    public event EventHandler<SimpleDataEventArgs<IReadOnlyCollection<StatusMessage>>>? StatusMessagesChanged;

    /// <summary>
    /// Ignore all status messages of a specific status message category.
    /// </summary>
    /// <param name="category">The category to ignore.</param>
    /// <param name="id">
    /// Optionally a specific ID of a sub category. E.g. to ignore a specific operation by operation path.
    /// </param>
    /// <returns>Scope for registration.</returns>
    internal IDisposable Ignore(StatusMessageCategory category, int id = 0)
    {
        // Nested Ignore scopes for the same category id are not counted; the first one disposed
        // ends ignoring for all of them.
        var categoryId = new StatusMessageCategoryId(category, id);
        _ignoredCategoryIds.TryAdd(categoryId, true);
        return new DisposableWrapper(() => _ignoredCategoryIds.Remove(categoryId, out _));
    }

    /// <summary>
    /// Add an in progress message with delay which can then encounter three states (inprogress, success and error).
    /// Ensure to dispose to show the error state.
    /// </summary>
    internal InProgressStatusMessage InProgressDelayed(StatusMessageCategory category, string inProgressLocalizedMessage, string successLocalizedMessage, string errorLocalizedMessage)
    {
        return InProgress(category, inProgressLocalizedMessage, successLocalizedMessage, errorLocalizedMessage, InProgressDefaultDelay);
    }

    /// <summary>
    /// Add an in progress message which can then encounter three states (inprogress, success and error).
    /// Ensure to dispose to show the error state.
    /// </summary>
    /// <param name="delay">If set, wait with the in progress message the given time span.</param>
    internal InProgressStatusMessage InProgress(StatusMessageCategory category, string inProgressLocalizedMessage, string successLocalizedMessage, string errorLocalizedMessage, TimeSpan? delay = null)
    {
        return InProgress(new StatusMessageCategoryId(category, default), inProgressLocalizedMessage, successLocalizedMessage, errorLocalizedMessage, delay);
    }

    /// <inheritdoc cref="InProgress(Belvara.Core.Models.StatusMessages.StatusMessageCategory, string, string, string, System.Nullable{System.TimeSpan})"/>
    internal InProgressStatusMessage InProgress(StatusMessageCategoryId categoryId, string inProgressLocalizedMessage, string successLocalizedMessage, string errorLocalizedMessage, TimeSpan? delay = null)
    {
        return new InProgressStatusMessage(this, categoryId, inProgressLocalizedMessage, successLocalizedMessage, errorLocalizedMessage, delay);
    }

    /// <summary>
    /// Show an in progress message until disposed.
    /// </summary>
    internal IDisposable InProgress(StatusMessageCategoryId categoryId, string localizedMessage)
    {
        return Add(new StatusMessage(localizedMessage, StatusMessageStyle.Progress, categoryId, GetNewId()));
    }

    internal void Success(StatusMessageCategoryId categoryId, string localizedMessage)
    {
        Add(new StatusMessage(localizedMessage, StatusMessageStyle.Success, categoryId, GetNewId()), SuccessRemoveDelay);
    }

    internal void Error(StatusMessageCategoryId categoryId, string localizedMessage)
    {
        Add(new StatusMessage(localizedMessage, StatusMessageStyle.Error, categoryId, GetNewId()), ErrorRemoveDelay);
    }

    private IDisposable Add(StatusMessage message)
    {
        // Checked outside the lock because the ignore set is a concurrent dictionary; ignored
        // messages get a no-op scope, so disposing them changes nothing.
        if (_ignoredCategoryIds.ContainsKey(message.CategoryId))
        {
            return DisposableWrapper.NoOp;
        }

        lock (_lock)
        {
            // Only one message per category is active; a new message replaces the old one, and a
            // single change event is fired after the new one is added.
            if (_activeMessageIdsByCategoryId.Remove(message.CategoryId, out var oldMessageId))
            {
                // The old message's pending removal later finds nothing under its id and returns
                // without firing an event.
                Remove(oldMessageId, false); // Remove currently active message of this category if there as no change event yet
            }

            _activeMessages.Add(message.Id, message);
            _activeMessageIdsByCategoryId.Add(message.CategoryId, message.Id);
            OnMessagesChanged();
        }

        // Removal goes by message id, so disposing a scope whose message was already replaced has
        // no effect.
        return new DisposableWrapper(() => RemoveWithLock(message.Id));
    }

    private void Add(StatusMessage message, TimeSpan removeDelay)
    {
        var scope = Add(message);
        // Success and error messages remove themselves after their delay, for example after 4
        // seconds for success, unless a newer message of the same category replaced them first.
        _ = Task.Run(async () =>
        {
            await Task.Delay(removeDelay);
            scope.Dispose();
        });
    }

    private void RemoveWithLock(int id)
    {
        lock (_lock)
        {
            Remove(id);
        }
    }

    private void Remove(int id, bool fireChangeEvent = true)
    {
        if (!_activeMessages.Remove(id, out var message))
        {
            return;
        }

        _activeMessageIdsByCategoryId.Remove(message.CategoryId, out _);

        if (fireChangeEvent)
        {
            OnMessagesChanged();
        }
    }

    private int GetNewId()
    {
        // Ids increase strictly and are unique across threads; newer messages always have higher
        // ids.
        return Interlocked.Increment(ref _messageIdCounter);
    }

    private void OnMessagesChanged()
    {
        // Raised while _lock is held; handlers get a snapshot ordered newest first and must not
        // call back into this service on another thread and wait for it.
        StatusMessagesChanged?.Invoke(this, new SimpleDataEventArgs<IReadOnlyCollection<StatusMessage>>(_activeMessages.Values.OrderByDescending(x => x.Id).ToList()));
    }
}
