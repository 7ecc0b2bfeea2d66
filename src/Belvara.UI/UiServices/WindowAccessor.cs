/*
 * Tracks the open SpiderEye windows and treats the first window added as the main window.
 */
using System.Collections.ObjectModel;
using SpiderEye;
namespace Belvara.UI.UiServices;

public class WindowAccessor
{
    private readonly HashSet<Window> _windows = new();

    private Window? _mainWindow;

    /// <summary>
    /// Throws until the first AddWindow call.
    /// </summary>
    public Window MainWindow => _mainWindow ?? throw new InvalidOperationException("Window is not yet initialized");

    /// <summary>
    /// Returns a copy, so later opens and closes do not change a list already handed out.
    /// </summary>
    public ReadOnlyCollection<Window> Windows => _windows.ToList().AsReadOnly();

    internal void AddWindow(Window window)
    {
        // Only the first window sets this. Later windows never replace it.
        _mainWindow ??= window;

        // Set.Add returns false for a window already present, so Closed is never subscribed twice.
        if (_windows.Add(window))
            window.Closed += WindowClosed;
    }

    private void WindowClosed(object? sender, EventArgs e)
    {
        if (sender is not Window window)
            return;

        // Unsubscribes from Closed, then drops the window from the set. MainWindow still returns
        // the first window after it closes.
        window.Closed -= WindowClosed;
        _windows.Remove(window);
    }
}
