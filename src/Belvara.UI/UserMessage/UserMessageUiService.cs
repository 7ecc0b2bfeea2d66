/*
 * Lets the UI record the id of the last user message it showed, delegating the write to the
 * app-info service.
 */
using System.Threading.Tasks;
using Belvara.Core.AppInfos;

namespace Belvara.UI.UserMessage;

public class UserMessageUiService
{
    private readonly AppInfoService _appInfoService;

    public UserMessageUiService(AppInfoService appInfoService)
    {
        _appInfoService = appInfoService;
    }

    public Task SetLastShownUserMessageId(long id) => _appInfoService.SetLastShownUserMessageId(id);
}
