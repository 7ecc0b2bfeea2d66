using Belvara.Core.Models;

namespace Belvara.Core.AppInfos;

/// <summary>
/// Raised after the app info snapshot has been stored and replaced.
/// </summary>
public class AppInfoEvents
{
    public event EventHandler<SimpleDataEventArgs<AppInfo>>? AppInfoChanged;

    internal void OnAppInfoChanged(AppInfo appInfo) => AppInfoChanged?.Invoke(this, new SimpleDataEventArgs<AppInfo>(appInfo));
}
