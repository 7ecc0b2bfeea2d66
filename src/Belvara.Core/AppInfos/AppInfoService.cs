/*
 * Keeps the stored app info row and an immutable in-memory copy in step. Initialize must run
 * first: it records the app kind, stores the installed version and release channel, and builds the
 * snapshot from the returned row plus launch info. After that, each setter changes the stored row
 * in a fresh scope, replaces the snapshot with a modified copy and raises AppInfoChanged, in that
 * order.
 */
using Belvara.Core.Models;
using Belvara.Core.Updater;
using Belvara.Data;
using Belvara.Data.Models;
using Microsoft.Extensions.DependencyInjection;
using AppInfo = Belvara.Core.Models.AppInfo;

namespace Belvara.Core.AppInfos;

/// <summary>
/// In-memory snapshot of the single stored app info row. Without an account the plan is Free.
/// </summary>
public class AppInfoService(IServiceProvider serviceProvider, AppInfoEvents appInfoEvents)
{
    /// <summary>
    /// The property is static, so the value set by the latest Initialize is shared by every
    /// instance and can be read without one.
    /// </summary>
    public static AppKind AppKind { get; private set; }

    public AppInfo AppInfo { get; private set; } = new();

    public void Initialize(AppKind appKind)
    {
        AppKind = appKind;

        // SetVersion writes the installed version and also returns the row and launch info that
        // the snapshot is built from.
        var (info, launchInfo) = serviceProvider.RunInNewScope<AppInfoStorage, (Data.Models.AppInfo, AppLaunchInfo)>(storage =>
            storage.SetVersion(AutoUpdaterService.InstalledVersion, AutoUpdaterService.InstalledVersionReleaseChannel));

        // Only the encrypted tokens are copied into the account info here, and its other fields
        // are left unset.
        AppInfo = new AppInfo
        {
            InstallationId = info.InstallationId,
            InstalledVersion = info.InstalledVersion,
            ReleaseChannel = info.ReleaseChannel,
            LaunchInfo = launchInfo,
            TelemetryEnabled = info.TelemetryEnabled,
            Theme = info.Theme,
            AccountInfo = new AccountInfo
            {
                EncryptedAccessToken = info.EncryptedAccessToken,
                EncryptedRefreshToken = info.EncryptedRefreshToken,
            },
            LastShownUserMessageId = info.LastShownUserMessageId,
            HasTakenTour = info.HasTakenTour,
        };
    }

    /// <summary>
    /// Null logs out: the account becomes empty (Free plan). The stored tokens change only with
    /// updateTokens.
    /// </summary>
    public Task SetAccountInfo(AccountInfo? accountInfo, bool updateTokens)
    {
        accountInfo ??= new AccountInfo();
        // The stored update still runs and AppInfoChanged is still raised when updateTokens is
        // false and the row does not change.
        return Update(x =>
        {
            if (updateTokens)
            {
                x.EncryptedAccessToken = accountInfo.EncryptedAccessToken;
                x.EncryptedRefreshToken = accountInfo.EncryptedRefreshToken;
            }
        }, x => x with { AccountInfo = accountInfo });
    }

    public Task SetLastShownUserMessageId(long id)
        => Update(x => x.LastShownUserMessageId = id, x => x with { LastShownUserMessageId = id });

    public Task SetTelemetryEnabled(bool enabled)
        => Update(x => x.TelemetryEnabled = enabled, x => x with { TelemetryEnabled = enabled });

    public Task SetTheme(AppTheme theme)
        => Update(x => x.Theme = theme, x => x with { Theme = theme });

    public Task SetHasTakenTour()
        => Update(x => x.HasTakenTour = true, x => x with { HasTakenTour = true });

    public Task SetReleaseChannel(AppReleaseChannel channel)
        => Update(x => x.ReleaseChannel = channel, x => x with { ReleaseChannel = channel });

    private async Task Update(Action<Data.Models.AppInfo> updateStored, Func<AppInfo, AppInfo> updateSnapshot)
    {
        await serviceProvider.RunInNewScope<AppInfoStorage>(storage => storage.Update(updateStored));
        // If storing throws, execution never reaches this line, so neither the snapshot nor the
        // listeners see a change that was not stored.
        AppInfo = updateSnapshot(AppInfo);
        appInfoEvents.OnAppInfoChanged(AppInfo);
    }
}
