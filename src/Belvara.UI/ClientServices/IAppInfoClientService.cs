/*
 * Callback the backend uses to push changed app info to the UI client.
 */
namespace Belvara.UI.ClientServices;

public interface IAppInfoClientService
{
    Task AppInfoChanged(Models.AppInfo appInfo);
}
