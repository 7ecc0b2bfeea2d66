using System.Globalization;
using Belvara.Core.Models.StatusMessages;

namespace Belvara.Core.StatusMessages;

/// <summary>
/// An in-progress status message. Can have the state of in-progress, success and error.
/// If not success is called, the error state is shown when this instance gets disposed.
/// </summary>
public class InProgressStatusMessage : IDisposable
{
    private readonly StatusMessageService _statusMessageService;
    private readonly StatusMessageCategoryId _categoryId;
    private readonly string _errorLocalizedMessage;
    private readonly string _successLocalizedMessage;

    private string _inProgressLocalizedMessage;
    private IDisposable? _inProgressMessage;
    private bool _succeeded;
    private bool _errored;

    private bool _disposed;

    /// <param name="delay">
    /// Delay the show of the in progress status message by a specifc time span. For example if a script test is
    /// only executed to see if a property have been set so it can be used directly, then no "test" in progress
    /// message needed if the test have been successful.
    /// </param>
    internal InProgressStatusMessage(StatusMessageService statusMessageService, StatusMessageCategoryId categoryId, string inProgressLocalizedMessage, string successLocalizedMessage, string errorLocalizedMessage, TimeSpan? delay)
    {
        _statusMessageService = statusMessageService;
        _categoryId = categoryId;
        _inProgressLocalizedMessage = inProgressLocalizedMessage;
        _errorLocalizedMessage = errorLocalizedMessage;
        _successLocalizedMessage = successLocalizedMessage;

        if (delay != null)
        {
            ShowDelayed(delay.Value);
        }
        else
        {
            Show();
        }
    }

    public void Update(string inProgressLocalizedMessage, params object[] parameters)
    {
        Update(string.Format(CultureInfo.CurrentCulture, inProgressLocalizedMessage, parameters));
    }

    public void Update(string inProgressLocalizedMessage)
    {
        if (_disposed || _succeeded || _errored)
        {
            return;
        }

        _inProgressLocalizedMessage = inProgressLocalizedMessage;
        // The service keeps one active message per category, so the new message replaces the
        // previous in-progress one.
        _inProgressMessage = _statusMessageService.InProgress(_categoryId, _inProgressLocalizedMessage);
    }

    public void Success(string? localizedOverwriteMsg = null)
    {
        // While the delayed message is still pending, success is recorded but not shown, so a run
        // that finishes before the delay shows neither in-progress nor success.
        if (_errored || _disposed)
        {
            // This instance has already failed or is already disposed
            return;
        }

        if (_inProgressMessage == null)
        {
            // Delayed in progress message has not been shown yet
            _succeeded = true;
            return;
        }

        // A second call with an overwrite message shows another success message, which replaces
        // the previous one of this category.
        if (_succeeded && localizedOverwriteMsg == null)
        {
            return; // Prevent multiple success message if no overwrite message have been set
        }

        _statusMessageService.Success(_categoryId, localizedOverwriteMsg ?? _successLocalizedMessage);
        _succeeded = true;
    }

    public void Fail()
    {
        if (_succeeded || _errored || _disposed)
        {
            return;
        }

        _errored = true;
        _statusMessageService.Error(_categoryId, _errorLocalizedMessage);
    }

    public void Dispose()
    {
        // Fail must run before _disposed is set, because Fail returns early once the instance is
        // disposed.
        Fail();
        _disposed = true;
        _inProgressMessage?.Dispose();
    }

    private void ShowDelayed(TimeSpan delay)
    {
        // Fire-and-forget; Show runs on a thread-pool thread and checks the state flags itself, so
        // a message that succeeded or was disposed during the delay is never shown.
        _ = Task.Run(async () =>
        {
            await Task.Delay(delay);
            Show();
        });
    }

    private void Show()
    {
        if (_succeeded || _disposed)
        {
            return;
        }

        _inProgressMessage = _statusMessageService.InProgress(_categoryId, _inProgressLocalizedMessage);
    }
}
