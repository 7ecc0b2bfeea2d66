/*
 * Client callback notified with a path when directory settings change.
 */
using Belvara.Core;

namespace Belvara.UI.ClientServices;

public interface IDirectorySettingsClientService
{
    Task DirectorySettingsChanged(DataEventArgs<string> path);
}
