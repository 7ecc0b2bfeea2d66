/*
 * Opens a URL or path with the platform's default handler: shell execute on Windows, xdg-open on
 * Linux and open on macOS. On any other platform it does nothing.
 */
using System.Runtime.InteropServices;

namespace Belvara.UI.Utils;

public static class BrowserUtil
{
    public static void Launch(string endpoint)
    {
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(endpoint) { UseShellExecute = true });
        }
        else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            System.Diagnostics.Process.Start("xdg-open", endpoint);
        }
        else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
        {
            System.Diagnostics.Process.Start("open", endpoint);
        }
    }
}
