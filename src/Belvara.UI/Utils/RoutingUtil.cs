/*
 * Navigation helpers for the UI windows. The initial-navigation methods load a route directly into
 * a given window. The settings methods ask the client router to navigate and return its task. The
 * virtual initial methods let a subclass change how a window is first routed.
 */
using System;
using System.Threading.Tasks;
using Belvara.UI.ClientServices;
using SpiderEye;

namespace Belvara.UI.Utils;

public class RoutingUtil
{
    private readonly IRouterClientService _angularRouter;

    public RoutingUtil(
        IRouterClientService angularRouter)
    {
        _angularRouter = angularRouter;
    }

    public virtual void NavigateInitialToLaunch(Window window) =>
        NavigateToAngularUrl(window, "/launch");

    public virtual void NavigateInitialToProject(Window window, bool initial) =>
        NavigateToAngularUrl(window, "/main/" + (initial ? "initial" : "welcome"));

    /// <summary>
    /// The project path is escaped as a single segment, so its slashes do not split the route; for
    /// example, C:/a b becomes C%3A%2Fa%20b.
    /// </summary>
    public virtual void NavigateInitialToProjectOpener(Window window, string project) =>
        NavigateToAngularUrl(window, "/project-opener/" + Uri.EscapeDataString(project));

    public void NavigateInitialToAbout(Window window) =>
        NavigateToAngularUrl(window, "/about");

    /// <summary>
    /// Unlike the other routes, this one loads an .html file path.
    /// </summary>
    public void NavigateInitialToLicenses(Window window) =>
        NavigateToAngularUrl(window, "/licenses.html");

    public Task NavigateToAppSettings() => _angularRouter.Navigate("/app-settings");

    public Task NavigateToImportStreamsSettings() => _angularRouter.Navigate("/project-settings/import-streams");

    public Task NavigateToProjectDefaultDirectorySettings() => _angularRouter.Navigate("/project-settings/project-directory-settings");

    public Task NavigateToAuthSettings() => _angularRouter.Navigate("/project-settings/auth");

    public Task NavigateToEnvSettings() => _angularRouter.Navigate("/project-settings/envs");

    public Task NavigateToCertificateSettings() => _angularRouter.Navigate("/project-settings/certificates");

    public void NavigateToWeb(Window window, Uri url) => window.LoadUrl(url.ToString());

    /// <summary>
    /// A null url becomes an empty string before it is loaded.
    /// </summary>
    private void NavigateToAngularUrl(Window window, string url) => window.LoadUrl(url ?? "");
}
