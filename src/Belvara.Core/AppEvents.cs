/*
 * Raises the shutdown events back to back from one call, with a null sender: every AppExiting
 * handler runs before any AppExited handler.
 */
using Belvara.Core.Api;

namespace Belvara.Core;

public static class AppEvents
{
    public static event EventHandler? AppExiting;

    public static event EventHandler? AppExited;

    public static void OnAppExiting()
    {
        AppExiting?.Invoke(null, EventArgs.Empty);
        AppExited?.Invoke(null, EventArgs.Empty);
    }
}
