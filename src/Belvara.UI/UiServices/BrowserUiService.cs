/*
 * Opens an external URL through the shared BrowserUtil helper.
 */
using Belvara.UI.Utils;

namespace Belvara.UI.UiServices;

public class BrowserUiService
{
    public void LaunchExternalUrl(string endpoint)
    {
        BrowserUtil.Launch(endpoint);
    }
}
