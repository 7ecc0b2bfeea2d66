/*
 * Client callback that receives the current collection of status bar messages.
 */
using Belvara.Core.Models.StatusMessages;

namespace Belvara.UI.ClientServices;

public interface IStatusBarClientService
{
    void StatusBarMessagesChanged(IReadOnlyCollection<StatusMessage> messages);
}
