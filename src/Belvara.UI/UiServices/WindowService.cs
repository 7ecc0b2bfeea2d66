/*
 * Creates and tracks the application's windows and drives what the single main window shows.
 * CreateMainWindow must run before any navigation, About window or ShowModal call, because those
 * use the main window field. NewWindow gives each window a menu, the cached background colour and
 * an icon, registers it with the window accessor, and keeps it for disposal until it closes. Theme
 * changes update the cached colour for later windows and repaint the accessor's windows on the UI
 * thread.
 */
using System.Globalization;
using Belvara.Core;
using Belvara.Core.Clipboard;
using Belvara.Core.Extensions;
using Belvara.Core.Projects;
using Belvara.Data.Models;
using Belvara.UI.Menu;
using Belvara.UI.Resources;
using Belvara.UI.Utils;
using Belvara.UI.Utils.E2ETest;
using Microsoft.Extensions.DependencyInjection;
using SpiderEye;

namespace Belvara.UI.UiServices;

public class WindowService : IDisposable
{
    private const string IconName = "icon";
    private const string IconsBase = "Belvara.UI.Resources.Icons.";

    /// <summary>
    /// Keys for restoring and auto-saving window placement. The main window uses MainWindowName
    /// both with a project and in the project opener, so those two views share one saved layout.
    /// </summary>
    private const string LaunchWindowName = "launch";
    private const string MainWindowName = "main";
    private const string AboutWindowName = "about";

    private static readonly Size LaunchWindowSize = new(600, 700);
    private static readonly Size MainWindowWithProjectSize = new(1400, 900);
    private static readonly Size AboutWindowSize = new(400, 500);

    private readonly IServiceProvider _serviceProvider;
    private readonly WindowAccessor _windowAccessor;
    private readonly RoutingUtil _routingUtil;
    /// <summary>
    /// Holds every window made by NewWindow, including the main window. OnClosed removes closed
    /// windows, and Dispose releases the rest.
    /// </summary>
    private readonly List<IDisposable> _disposables = [];

    private Window _mainWindow;
    /// <summary>
    /// The starting value equals the dark colour that ApplyEffectiveTheme picks.
    /// </summary>
    private string _backgroundColor = "#121212"; // Background color to prevent flashes while loading a new site. We cache it in here to not having to compute it for every new window.

    public WindowService(
        IServiceProvider serviceProvider,
        WindowAccessor windowAccessor,
        RoutingUtil routingUtil)
    {
        _serviceProvider = serviceProvider;
        _windowAccessor = windowAccessor;
        _routingUtil = routingUtil;
    }

    public Window CreateMainWindow()
    {
        // Only one main window may exist. A second call throws instead of replacing the field and
        // losing the handlers attached below.
        if (_mainWindow != null)
        {
            throw new InvalidOperationException("A main window has already been created!");
        }

        _mainWindow = NewWindow(Strings.Window_Main_Title);
        _mainWindow.Closing += MainWindowClosing;
        _mainWindow.Focused += MainWindowFocused;

        return _mainWindow;
    }

    public void NavigateMainWindowToLaunch()
    {
        _routingUtil.NavigateInitialToLaunch(_mainWindow);

        _mainWindow.CanResize = true;
        _mainWindow.RestoreAndAutoSavePosition(LaunchWindowName, LaunchWindowSize);
    }

    public async Task NavigateMainWindowToProject(Project project, bool initial)
    {
        // Recent projects are fetched before switching to the UI thread, so only the window
        // changes run inside Application.Invoke.
        var recentProjects = await RunInNewScope<ProjectService, List<RecentProjectInfo>>(pSvc =>
        {
            return pSvc.GetRecentProjectsWithoutActiveProject();
        });

        Application.Invoke(() =>
        {
            _routingUtil.NavigateInitialToProject(_mainWindow, initial);

            _mainWindow.CanResize = true;
            // The invariant culture keeps the title format independent of the user's locale, e.g.
            // "Demo" gives "Demo - Belvara".
            _mainWindow.Title = string.Format(CultureInfo.InvariantCulture, Strings.Window_Main_TitleWithProject, project.Name);
            _mainWindow.RestoreAndAutoSavePosition(MainWindowName, MainWindowWithProjectSize);

            // Replaces the plain menu that NewWindow set with one built from the recent projects.
            SetMenuWithProject(_mainWindow, recentProjects);
        });
    }

    public void NavigateMainWindowToProjectOpener(string project)
    {
        _routingUtil.NavigateInitialToProjectOpener(_mainWindow, project);

        _mainWindow.CanResize = true;
        _mainWindow.RestoreAndAutoSavePosition(MainWindowName, MainWindowWithProjectSize);
    }

    public void OpenAboutWindow()
    {
        var window = NewWindow(Strings.Window_About_Title);
        _routingUtil.NavigateInitialToAbout(window);

        window.CanResize = true;
        window.RestoreAndAutoSavePosition(AboutWindowName, AboutWindowSize);
        _mainWindow.ShowModal(window);
    }

    public void OpenOpenSourceLicensesWindow()
    {
        var window = NewWindow(Strings.Window_Licenses_Title);
        // The licences and web windows keep a fixed white background instead of the cached theme
        // colour.
        window.BackgroundColor = "#FFFFFF";
        _routingUtil.NavigateInitialToLicenses(window);
        window.Show();
    }

    public Window OpenWebWindow(Uri url)
    {
        var window = NewWindow(Strings.AppName, true);
        window.BackgroundColor = "#FFFFFF";
        _routingUtil.NavigateToWeb(window, url);
        window.Show();
        return window;
    }

    public void ShowModal(Window win)
    {
        _mainWindow.ShowModal(win);
    }

    protected virtual Window NewWindow(string title, bool useBrowserTitle = false)
    {
        var win = new Window(_serviceProvider)
            {
                Title = title,
                UseBrowserTitle = useBrowserTitle,
                EnableScriptInterface = true,
                BackgroundColor = _backgroundColor,
                Icon = AppIcon.FromResource(IconName, IconsBase),
            };

        SetMenu(win);
        _disposables.Add(win);

        win.Closed += OnClosed;

        // ignore missing client implementation on e2e tests to not break recording for the last click
        if (!E2ETestUtil.IsE2ETest)
        {
            // Outside E2E tests, a bridge call with no client implementation throws an exception
            // that names the method, instead of passing unnoticed.
            win.Bridge.MissingClientImplementationDetected += (_, method) => throw new InvalidOperationException(
                "Missing client implementation for method " + method);
        }

        if (win.MacOsOptions != null)
        {
            win.MacOsOptions.TransparentTitleBar = true;
        }

        // ApplyEffectiveTheme repaints the windows listed by this accessor, which is how this
        // window gets later theme changes.
        _windowAccessor.AddWindow(win);
        return win;
    }

    public void RunInNewScope<TService>(Action<TService> func)
    {
        _serviceProvider.RunInNewScope(func);
    }

    public Task RunInNewScope<TService>(Func<TService, Task> func)
    {
        return _serviceProvider.RunInNewScope(func);
    }

    public Task<TResult> RunInNewScope<TService, TResult>(Func<TService, Task<TResult>> func)
    {
        return _serviceProvider.RunInNewScope(func);
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    internal void ExitApp()
    {
        AppEvents.OnAppExiting();
        Application.Exit();
    }

    internal void ApplyTheme(AppTheme theme)
    {
        // Just to make sure, we try setting the appearance on MacOS if available.
        if (Application.MacOsOptions != null)
        {
            Application.MacOsOptions.Appearance = theme switch
            {
                AppTheme.Light => MacOsAppearance.Light,
                AppTheme.Dark => MacOsAppearance.Dark,
                _ => null,
            };

            // The effective appearance is read back after setting it, so OsDefault still resolves
            // to a dark or light flag. Both the plain and the vibrant dark appearance count as
            // dark.
            var appearance = Application.MacOsOptions.EffectiveAppearance;
            var isDarkMode = appearance == MacOsAppearance.Dark || appearance == MacOsAppearance.NsAppearanceNamedVibrantDark;
            ApplyEffectiveTheme(isDarkMode);
            return;
        }

        // Off macOS, OsDefault changes nothing here and relies on a separate ApplyEffectiveTheme
        // call, such as ThemeUiService.ApplyTheme makes. Light passes false, which gives the
        // background "#f7f7f7".
        if (theme != AppTheme.OsDefault)
        {
            ApplyEffectiveTheme(theme == AppTheme.Dark);
        }
    }

    internal void ApplyEffectiveTheme(bool isDarkMode)
    {
        // The cache is updated before the Invoke, so windows created in the meantime already start
        // with the new colour.
        _backgroundColor = isDarkMode ? "#121212" : "#f7f7f7";

        // update theme for all windows
        Application.Invoke(() =>
        {
            foreach (var window in _windowAccessor.Windows)
            {
                window.BackgroundColor = _backgroundColor;
            }
        });
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!disposing)
        {
            return;
        }

        // Windows are released newest first, in reverse order of creation.
        for (var i = _disposables.Count - 1; i >= 0; i--)
        {
            _disposables[i].Dispose();
        }

        _mainWindow?.Dispose();
    }

    private void SetMenu(Window window)
    {
        window.Menu = _serviceProvider.GetRequiredService<AppMenuBuilder>().BuildMenu();
    }

    private void SetMenuWithProject(Window window, IReadOnlyCollection<RecentProjectInfo> recentProjects)
    {
        window.Menu = _serviceProvider.GetRequiredService<AppMenuBuilder>().BuildMenuWithProject(recentProjects);
    }

    private void MainWindowFocused(object sender, EventArgs e)
    {
        // Each time the main window gains focus, ClipboardEvents.Check runs through the provider's
        // error-handling scope helper, and the event handler does not await it.
        _serviceProvider.RunInNewScopeWithAsyncErrorHandling((
            ClipboardEvents m) => m.Check());
    }

    private void OnClosed(object sender, EventArgs e)
    {
        if (sender is not Window window)
        {
            return;
        }

        // Unsubscribing and removing the window from the list before disposing it keeps Dispose
        // from releasing it again later.
        window.Closed -= OnClosed;
        _disposables.Remove(window);
        window.Dispose();
    }

    private void MainWindowClosing(object sender, CancelableEventArgs e)
    {
        if (sender is not Window window)
        {
            return;
        }

        // Detaching the handlers stops a repeated Closing from raising the exit event twice. The
        // close itself is never cancelled.
        window.Closing -= MainWindowClosing;
        window.Focused -= MainWindowFocused;

        AppEvents.OnAppExiting();
    }
}
