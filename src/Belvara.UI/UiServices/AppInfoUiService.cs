/*
 * Gives the UI a snapshot of the current app info. On each call it reads from the core service and
 * converts the result to the UI model with the mapper.
 */
using Belvara.Core;
using Belvara.Core.AppInfos;
using Belvara.Core.Models;
using Belvara.UI.Api.UiServices;
using Belvara.UI.ClientServices;
using Belvara.UI.Mapping;
using Belvara.UI.Models;

namespace Belvara.UI.UiServices;

public class AppInfoUiService
{
    private readonly AppInfoService _appInfoService;
    private readonly AppInfoMapper _mapper;

    public AppInfoUiService(AppInfoService appInfoService, AppInfoMapper mapper)
    {
        _appInfoService = appInfoService;
        _mapper = mapper;
    }

    public Models.AppInfo GetAppInfo() => _mapper.MapToUiAppInfo(_appInfoService.AppInfo);
}
