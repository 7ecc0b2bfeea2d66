/*
 * Builds the native menu bar with SpiderEye in two variants: BuildMenu for when no project is
 * open, and BuildMenuWithProject once one is open. Both run AddAppMenu and AddHelpMenu. The
 * project variant also runs AddProjectMenu between the Edit and Window menus, and the order of
 * these calls sets the order of the top-level menus. Click handlers read the injected services
 * from fields only when they fire, so the builder holds no other state and every call returns a
 * new menu tree.
 */
using Belvara.Core.Projects;
using Belvara.Core.Updater;
using Belvara.Data.Models;
using Belvara.UI.ClientServices;
using Belvara.UI.Resources;
using Belvara.UI.UiServices;
using Belvara.UI.Utils;
using SpiderEye;

namespace Belvara.UI.Menu;

public class AppMenuBuilder
{
  /// <summary>
  /// Opened by Help &gt; Support; its query string marks the visit as coming from the app's help
  /// menu.
  /// </summary>
  private const string HelpMenuSupportUrl = "https://product.example/docs/getting-started/?utm_source=app&utm_medium=help-menu";
  private readonly WindowService _windowService;
  private readonly IQuickActionsClientService _quickActionsClientService;
  private readonly ITourClientService _tourClientService;
  private readonly IProjectImporterClientService _projectImporterClientService;
  private readonly RoutingUtil _routingUtil;

  public AppMenuBuilder(WindowService windowService, IQuickActionsClientService quickActionsClientService, ITourClientService tourClientService, IProjectImporterClientService projectImporterClientService, RoutingUtil routingUtil)
  {
    _windowService = windowService;
    _quickActionsClientService = quickActionsClientService;
    _tourClientService = tourClientService;
    _projectImporterClientService = projectImporterClientService;
    _routingUtil = routingUtil;
  }

  /// <summary>
  /// Passes an empty recent list and hasProject false, so the App menu has no Open Recent, Settings
  /// or Import and no Project menu is added; the bar is App, Edit, Window, Help.
  /// </summary>
  public SpiderEye.Menu BuildMenu()
  {
    var menu = new SpiderEye.Menu();

    this.AddAppMenu(menu, [], false);

    menu.MenuItems.AddMacOsEdit();
    menu.MenuItems.AddMacOsWindow();
    this.AddHelpMenu(menu);

    return menu;
  }

  /// <summary>
  /// With hasProject true, the App menu also gains Settings and Import, and the bar becomes App,
  /// Edit, Project, Window, Help.
  /// </summary>
  public SpiderEye.Menu BuildMenuWithProject(IReadOnlyCollection<RecentProjectInfo> recentProjects)
  {
    var menu = new SpiderEye.Menu();

    this.AddAppMenu(menu, recentProjects, true);

    menu.MenuItems.AddMacOsEdit();
    this.AddProjectMenu(menu);
    menu.MenuItems.AddMacOsWindow();
    this.AddHelpMenu(menu);

    return menu;
  }

  /// <summary>
  /// Always adds About, the hide entries and Quit; Open Recent appears only when recentProjects has
  /// entries, and Settings and Import only when hasProject is true.
  /// </summary>
  private void AddAppMenu(SpiderEye.Menu menu, IReadOnlyCollection<RecentProjectInfo> recentProjects, bool hasProject)
  {
    var appMenu = menu.MenuItems.AddLabelItem(Strings.AppName);

    appMenu.MenuItems.AddLabelItem(Strings.Menu_App_About).Click += (_, _) => _windowService.OpenAboutWindow();

    // An empty list adds no Open Recent submenu at all rather than an empty one; two entries with
    // the same name still get one item each.
    if (recentProjects.Count > 0)
    {
      var openRecent = appMenu.MenuItems.AddLabelItem(Strings.Menu_App_OpenRecent);
      foreach (var recentProject in recentProjects)
      {
        openRecent.MenuItems
          .AddLabelItem(recentProject.Name)
          .Click += (_, _) =>
          {
            // foreach gives each iteration its own recentProject, so each handler opens the path
            // of its own entry; the ProjectService is resolved in a new scope at click time and
            // opens the project in a new process.
            _windowService.RunInNewScope<ProjectService>(pSvc => pSvc.OpenProjectInNewProcess(recentProject.Path));
          };
      }
    }

    if (hasProject)
    {
      var settings = appMenu.MenuItems.AddLabelItem(Strings.Menu_App_Settings);
      settings.Click += (_, _) => _routingUtil.NavigateToAppSettings();
      settings.SetShortcut(ModifierKey.Primary, key: Key.Comma);

      appMenu.MenuItems.AddLabelItem(Strings.Menu_App_Import).Click += (_, _) => _projectImporterClientService.ShowProjectImport();
    }

    appMenu.MenuItems.AddMacOsSeparator();
    appMenu.MenuItems.AddMacOsHide();
    appMenu.MenuItems.AddMacOsHideOtherApplications();
    appMenu.MenuItems.AddMacOsUnhideAllApplications();

    appMenu.MenuItems.AddMacOsSeparator();
    var quit = appMenu.MenuItems.AddLabelItem(Strings.Menu_App_Quit);
    quit.Click += (_, _) => _windowService.ExitApp();
    // Quit uses the system quit shortcut rather than a fixed key combination.
    quit.SetSystemShortcut(SystemShortcut.Quit);
  }

  /// <summary>
  /// Five entries route to settings pages with Primary+Shift plus a letter (E, A, C, I, D), and
  /// Quick Actions uses Primary+K; a new shortcut has to avoid these and the Primary+Comma used by
  /// App &gt; Settings.
  /// </summary>
  private void AddProjectMenu(SpiderEye.Menu menu)
  {
    var projectMenu = menu.MenuItems.AddLabelItem(Strings.Menu_Project);

    var environment = projectMenu.MenuItems.AddLabelItem(Strings.Menu_Project_Environment);
    environment.Click += (_, _) => _routingUtil.NavigateToEnvSettings();
    environment.SetShortcut(ModifierKey.Primary | ModifierKey.Shift, key: Key.E);

    var auth = projectMenu.MenuItems.AddLabelItem(Strings.Menu_Project_Auth);
    auth.Click += (_, _) => _routingUtil.NavigateToAuthSettings();
    auth.SetShortcut(ModifierKey.Primary | ModifierKey.Shift, key: Key.A);

    var certificate = projectMenu.MenuItems.AddLabelItem(Strings.Menu_Project_Certificate);
    certificate.Click += (_, _) => _routingUtil.NavigateToCertificateSettings();
    certificate.SetShortcut(ModifierKey.Primary | ModifierKey.Shift, key: Key.C);

    var importer = projectMenu.MenuItems.AddLabelItem(Strings.Menu_Project_Importer);
    importer.Click += (_, _) => _routingUtil.NavigateToImportStreamsSettings();
    importer.SetShortcut(ModifierKey.Primary | ModifierKey.Shift, key: Key.I);

    var settings = projectMenu.MenuItems.AddLabelItem(Strings.Menu_Project_DirectorySettings);
    settings.Click += (_, _) => _routingUtil.NavigateToProjectDefaultDirectorySettings();
    settings.SetShortcut(ModifierKey.Primary | ModifierKey.Shift, key: Key.D);

    var quickActions = projectMenu.MenuItems.AddLabelItem(Strings.Menu_Project_QuickActions);
    quickActions.Click += (_, _) => _quickActionsClientService.ShowQuickActions();
    quickActions.SetShortcut(ModifierKey.Primary, key: Key.K);
  }

  private void AddHelpMenu(SpiderEye.Menu menu)
  {
    var helpMenu = menu.MenuItems.AddLabelItem(Strings.Menu_Help);

    var support = helpMenu.MenuItems.AddLabelItem(Strings.Menu_Help_Support);
    support.Click += (_, _) => BrowserUtil.Launch(HelpMenuSupportUrl);
    // The system Help shortcut is bound only on macOS; on other platforms Support has no shortcut.
    if (OperatingSystem.IsMacOS()) { support.SetSystemShortcut(SystemShortcut.Help); }

    helpMenu.MenuItems.AddLabelItem(Strings.Menu_Help_Tour).Click += (_, _) => _tourClientService.StartTour();

    helpMenu.MenuItems.AddLabelItem(Strings.Menu_Help_OpenSourceLicenses).Click += (_, _) => _windowService.OpenOpenSourceLicensesWindow();

    // Read once while the menu is built, not on each click, so the link stays the one for the
    // channel seen at build time.
    var releaseNotesUrl = AutoUpdaterService.InstalledVersionReleaseChannel.GetReleaseNotesUrl();
    helpMenu.MenuItems
      .AddLabelItem(Strings.Menu_Help_ReleaseNotes)
      .Click += (_, _) => BrowserUtil.Launch(releaseNotesUrl);

    helpMenu.MenuItems.AddLabelItem(Strings.Menu_Help_Feedback).Click += (_, _) => BrowserUtil.Launch("https://product.example/feedback");
  }
}
