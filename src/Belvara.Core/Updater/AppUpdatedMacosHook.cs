/*
 * After an update, runs touch on the .app bundle path from GetAppPath through bash, passing the
 * path as $0 so it needs no escaping.
 */
using System.Diagnostics;

namespace Belvara.Core.Updater;

public class AppUpdatedMacosHook : IAppUpdatedHook
{
    public void OnAppUpdated()
    {
        var appPath = AutoUpdateInstallerMacos.GetAppPath();

        // Aggressively tell macOS to update its caches
        Process.Start(new ProcessStartInfo
        {
            FileName = "/bin/bash",
            ArgumentList = { "-c", "touch \"$0\"", appPath },
            CreateNoWindow = true
        });
    }
}
