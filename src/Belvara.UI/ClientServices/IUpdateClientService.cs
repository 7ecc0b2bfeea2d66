/*
 * Client callback for app update state, sent in the bridge's broadcast call mode.
 */
using Belvara.UI.Models;
using SpiderEye.Bridge.ClientServicesSupport;

namespace Belvara.UI.ClientServices;

public interface IUpdateClientService
{
    [BridgeClientMethod(BridgeClientServiceCallMode.Broadcast, null)]
    void OnStateChange(AppUpdateState state);
}
