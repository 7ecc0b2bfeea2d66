/*
 * Exposes updater actions to the UI: checking for updates, reading the state and release channel,
 * switching channel, installing, and opening release notes. At construction it subscribes to the
 * app-exiting event, so the installer gets a chance to install a pending update on exit. Dispose
 * removes that subscription.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Belvara.Core;
using Belvara.Core.AppInfos;
using Belvara.Core.Updater;
using Belvara.Data.Models;
using Belvara.UI.Models;
using Belvara.UI.Utils;

namespace Belvara.UI.Updater;

public sealed class UpdateUiService : IDisposable
{
    private readonly AutoUpdaterService _updater;
    private readonly AutoUpdateInstaller _installer;
    private readonly AppInfoService _appInfoService;

    public UpdateUiService(AutoUpdaterService updater, AutoUpdateInstaller installer, AppInfoService appInfoService)
    {
        _updater = updater;
        _installer = installer;
        _appInfoService = appInfoService;

        AppEvents.AppExiting += AppExiting;
    }

    public void Dispose()
    {
        AppEvents.AppExiting -= AppExiting;
    }

    /// <summary>
    /// No cancellation token is passed, so a check cannot be cancelled from here.
    /// </summary>
    public Task CheckForUpdates() => _updater.CheckForUpdates(default(CancellationToken));

    public AppUpdateState GetState() => new(_updater.State, _updater.ItemToInstall);

    public void InstallUpdate()
    {
        // The installer is called with true here and with false on exit; right after this call the
        // process exits with code 0.
        _installer.InstallUpdateIfNeeded(true);
        System.Environment.Exit(0);
    }

    public void ShowWhatsNew()
    {
        // Uses the release-notes page of the installed channel, and a general page when the
        // channel is Stable.
        var url = AutoUpdaterService.InstalledVersionReleaseChannel != AppReleaseChannel.Stable
            ? AutoUpdaterService.InstalledVersionReleaseChannel.GetReleaseNotesUrl()
            : "https://product.example/whats-new";

        BrowserUtil.Launch(url);
    }

    public AppReleaseChannel GetReleaseChannel() => _appInfoService.AppInfo.ReleaseChannel;

    public Task SetReleaseChannel(AppReleaseChannel channel) => _updater.SetReleaseChannel(channel);

    /// <summary>
    /// Runs as the app is exiting and asks the installer, with false, to install any pending
    /// update.
    /// </summary>
    private void AppExiting(object? sender, EventArgs e) => _installer.InstallUpdateIfNeeded(false);
}
