using Belvara.Core.Models;

namespace Belvara.Core.Updater;

/// <summary>
/// The updater's new state and the feed item it refers to, if any.
/// </summary>
public class AutoUpdaterStateChangeEventArgs(AutoUpdaterState state, AppCastItem? item) : EventArgs
{
    public AutoUpdaterState State { get; } = state;

    public AppCastItem? Item { get; } = item;
}
