/*
 * Reads and changes the application theme, both held by AppInfoService.
 */
using Belvara.Core.AppInfos;
using Belvara.Data.Models;

namespace Belvara.Core.Theme
{
    public class ThemeService(AppInfoService appInfoService)
    {
        public AppTheme Theme => appInfoService.AppInfo.Theme;

        public async Task SetTheme(AppTheme theme)
        {
            await appInfoService.SetTheme(theme);
        }
    }
}
