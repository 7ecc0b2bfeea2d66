/*
 * Translates app lifecycle and account actions into telemetry events. As an app-started hook, it
 * initializes TelemetryService with the current AppInfo, records the start time, and tracks an
 * AppStarted event that describes the version, platform, runtime, account and packaging. Each of
 * the other public methods tracks one event with a small anonymous payload. On exit, through the
 * AppExiting event or Dispose, it tracks a single AppClosed event with the session length and then
 * flushes at once.
 */
using Belvara.Common.Extensions;
using Belvara.Core.Api;
using Belvara.Core.AppInfos;
using Belvara.Core.Models;
using Belvara.Core.Utils;

namespace Belvara.Core.Telemetry;

public sealed class TelemetryServiceFacade : IAppStartedHook, IDisposable
{
    private readonly TelemetryService _telemetryService;
    private readonly TimeProvider _timeProvider;
    private readonly AppInfoService _appInfoService;

    private DateTime? _appStarted = null;
    private bool _trackedAppClosed;


    public TelemetryServiceFacade(TelemetryService telemetryService, AppInfoService appInfoService,
        TimeProvider timeProvider)
    {
        _telemetryService = telemetryService;
        _appInfoService = appInfoService;
        _timeProvider = timeProvider;

        AppEvents.AppExiting += OnAppExiting;
    }

    AppStartedHookOrder IAppStartedHook.GetAppStartedExecutionOrder() => AppStartedHookOrder.Telemetry;

    public async Task AppStarted()
    {
        var appInfo = _appInfoService.AppInfo;
        // Init must come before TrackAsync, because until then the distinct id is empty and the
        // stored opt-in has not been applied.
        _telemetryService.Init(appInfo);

        _appStarted = _timeProvider.GetUtcNowDateTime();

        await _telemetryService.TrackAsync(TelemetryEvent.AppStarted, new
        {
            Version = appInfo.InstalledVersion,
            LaunchInfo = appInfo.LaunchInfo.ToString(),
            ProcessArchitecture = System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString(),
            SystemArchitecture = System.Runtime.InteropServices.RuntimeInformation.OSArchitecture.ToString(),
            SystemVersion = Environment.OSVersion.Version,
            RuntimeIdentifier = System.Runtime.InteropServices.RuntimeInformation.RuntimeIdentifier,
            SubscriptionPlan = appInfo.AccountInfo.SubscriptionPlan.ToString(),
            SignedIn = appInfo.AccountInfo.SignedIn,
            AppKind = AppInfoService.AppKind.ToString(),
            PackageManager = AppEnvironment.GetPackageManager().ToString()
        });
    }

    public Task LoggedIn(AppInfo appInfo)
    {
        return _telemetryService.TrackAsync(TelemetryEvent.LoggedIn, new
        {
            SubscriptionPlan = appInfo.AccountInfo.SubscriptionPlan.ToString()
        });
    }

    public Task ProductKeyActivated(AppInfo appInfo)
    {
        return _telemetryService.TrackAsync(TelemetryEvent.ProductKeyActivated, new
        {
            SubscriptionPlan = appInfo.AccountInfo.SubscriptionPlan.ToString()
        });
    }

    public Task LoggedOut(AppInfo appInfo)
    {
        return _telemetryService.TrackAsync(TelemetryEvent.LoggedOut, new
        {
            SubscriptionPlan = appInfo.AccountInfo.SubscriptionPlan.ToString()
        });
    }

    public Task CliCommandExecuted(string commandName)
    {
        return _telemetryService.TrackAsync(TelemetryEvent.CliCommandExecuted, new
        {
            CommandName = commandName
        });
    }

    public void Dispose()
    {
        AppClosed();
    }

    private void OnAppExiting(object? sender, EventArgs e)
    {
        // The handler unsubscribes itself first, so it runs only once for this instance.
        AppEvents.AppExiting -= OnAppExiting;
        AppClosed();
    }

    private void AppClosed()
    {
        // Dispose and AppExiting can both arrive, and this flag makes sure only the first of them
        // reports the close.
        if (_trackedAppClosed)
        {
            return;
        }

        _trackedAppClosed = true;

        // Without a recorded start, the start falls back to the current time and the duration
        // comes out near zero. Example: started at 10:00:00 and closed at 10:05:30.9 gives 330
        // seconds, because the int cast truncates.
        var duration = _timeProvider.GetUtcNowDateTime() - (_appStarted ?? _timeProvider.GetUtcNowDateTime());

        _telemetryService.Track(TelemetryEvent.AppClosed, new
        {
            DurationInSeconds = (int)duration.TotalSeconds
        });
        // Flushed synchronously here, instead of waiting for the auto-flush interval, because the
        // app is closing.
        _telemetryService.Flush();
    }
}
