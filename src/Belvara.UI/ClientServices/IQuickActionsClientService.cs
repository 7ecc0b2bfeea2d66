/*
 * Client callback asking the UI to show quick actions.
 */
namespace Belvara.UI.ClientServices;

public interface IQuickActionsClientService
{
    Task ShowQuickActions();
}
