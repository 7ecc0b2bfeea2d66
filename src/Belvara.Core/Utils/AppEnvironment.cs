using Belvara.Core.Models;
using System.Runtime.InteropServices;

namespace Belvara.Core.Utils;

public static class AppEnvironment
{
    /// <summary>
    /// True whenever a package manager is detected; at present only Snapcraft is recognized.
    /// </summary>
    public static bool IsManagedByPackageManager()
        => GetPackageManager() != AppPackageManager.None;

    /// <summary>
    /// The macOS installer opens the app upon install. This will skip opening any windows or setting custom arguments.
    /// </summary>
    /// <param name="arg"></param>
    /// <returns></returns>
    public static bool IsMacOsFirstInstallationWarningArgument(string arg)
        => arg.StartsWith("-psn_", StringComparison.Ordinal);

    /// <summary>
    /// Snap is detected only on Linux, and only when the SNAP environment variable is set and
    /// non-empty.
    /// </summary>
    public static AppPackageManager GetPackageManager()
    {
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux) &&
            !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("SNAP")))
        {
            return AppPackageManager.Snapcraft;
        }

        return AppPackageManager.None;
    }
}
