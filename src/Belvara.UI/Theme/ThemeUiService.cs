/*
 * Reads and changes the application theme for the UI. SetTheme awaits the core service's SetTheme
 * before applying the theme to the windows. ApplyTheme bypasses the core service and only sets the
 * effective light or dark look from a dark-mode flag.
 */
using Belvara.Core.Theme;
using Belvara.Data.Models;
using Belvara.UI.UiServices;

namespace Belvara.UI.Theme;

public class ThemeUiService
{
    private readonly ThemeService _themeService;
    private readonly WindowService _windowService;

    public ThemeUiService(
        ThemeService themeService,
        WindowService windowService)
    {
        _themeService = themeService;
        _windowService = windowService;
    }

    public AppTheme GetTheme()
    {
        return _themeService.Theme;
    }

    public async Task SetTheme(AppTheme theme)
    {
        await _themeService.SetTheme(theme);
        _windowService.ApplyTheme(theme);
    }

    public void ApplyTheme(bool isDarkMode)
    {
        _windowService.ApplyEffectiveTheme(isDarkMode);
    }
}
