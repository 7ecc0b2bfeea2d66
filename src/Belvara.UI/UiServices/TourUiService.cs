/*
 * Records through AppInfoService that the user has taken the tour.
 */
using Belvara.Core.AppInfos;

namespace Belvara.UI.UiServices;

public class TourUiService(AppInfoService appInfoService)
{
    public Task StoreHasTakenTour() => appInfoService.SetHasTakenTour();
}
