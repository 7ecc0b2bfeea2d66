/*
 * Client callback for new user messages, sent in the bridge's broadcast call mode.
 */
using Belvara.Core.Models;
using SpiderEye.Bridge.ClientServicesSupport;

namespace Belvara.UI.ClientServices;

public interface IUserMessageNotifierClientService
{
    [BridgeClientMethod(BridgeClientServiceCallMode.Broadcast, null)]
    void OnNewUserMessage(Core.Models.UserMessage userMessage);
}
