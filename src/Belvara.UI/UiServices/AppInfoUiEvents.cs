/*
 * Forwards app-info changes from the core events to the UI client. Once Register subscribes, each
 * change is mapped to the UI model and pushed through the client service.
 */
using Belvara.Core;
using Belvara.Core.AppInfos;
using Belvara.Core.Models;
using Belvara.UI.Api.UiServices;
using Belvara.UI.ClientServices;
using Belvara.UI.Mapping;
using Belvara.UI.Models;

namespace Belvara.UI.UiServices;

public class AppInfoUiEvents : IUiEventService
{
    private readonly AppInfoEvents _appInfoEvents;
    private readonly IAppInfoClientService _appInfoClientService;
    private readonly AppInfoMapper _mapper;

    public AppInfoUiEvents(
        AppInfoEvents appInfoEvents,
        IAppInfoClientService appInfoClientService,
        AppInfoMapper mapper)
    {
        _appInfoEvents = appInfoEvents;
        _appInfoClientService = appInfoClientService;
        _mapper = mapper;
    }

    /// <summary>
    /// Call this once, because each extra call adds another subscription and every change would
    /// then be pushed more than once.
    /// </summary>
    public void Register() =>
        _appInfoEvents.AppInfoChanged += OnAppInfoChanged;

    private void OnAppInfoChanged(object? sender, SimpleDataEventArgs<Core.Models.AppInfo> e)
    {
        var appInfo = _mapper.MapToUiAppInfo(e.Data);
        _appInfoClientService.AppInfoChanged(appInfo);
    }
}
