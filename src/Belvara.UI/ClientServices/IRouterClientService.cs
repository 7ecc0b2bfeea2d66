/*
 * Client callback telling the UI to navigate to the given url.
 */
namespace Belvara.UI.ClientServices;

public interface IRouterClientService
{
    Task Navigate(string url);
}
