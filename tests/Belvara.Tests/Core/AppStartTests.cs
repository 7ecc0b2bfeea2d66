/*
 * Integration tests that start the whole core through CoreTestHost against a temporary folder.
 * They check that a first start creates the global database and app info on the free plan, and
 * that a second start keeps the installation and stored settings. They also check that telemetry
 * stays off while configuration disables it. Initialize starts the app in a scope and disposes it
 * at once, so calling it twice on one host simulates two launches over the same services and
 * files.
 */
using Belvara.Core.Api.Subscription;
using Belvara.Core.AppInfos;
using Belvara.Core.Telemetry;
using Belvara.Data;
using Belvara.Data.Api.FileSystem;
using Belvara.Data.Api.Models;
using Belvara.Data.Models;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Belvara.Tests.Core;

public class AppStartTests
{
    [Fact]
    public async Task FreshStart_CreatesDatabaseAndAppInfo_OnFreePlan()
    {
        using var host = new CoreTestHost();
        await Initialize(host);

        // AppInfoService is resolved from the root provider and holds the app info of the most
        // recent start.
        var appInfo = host.Services.GetRequiredService<AppInfoService>().AppInfo;
        Assert.True(File.Exists(host.Services.GetRequiredService<IPathProvider>().GlobalDbFile));
        Assert.Equal(AppLaunchInfo.FirstLaunchAfterInstallation, appInfo.LaunchInfo);
        Assert.False(appInfo.AccountInfo!.SignedIn);
        var plan = host.Services.GetRequiredService<ISubscriptionPlanService>();
        Assert.Equal(SubscriptionPlan.Free, plan.SubscriptionPlan);
        Assert.False(plan.HasPaidPlan());

        // The row is read through AppInfoStorage in a new scope and compared with the in-memory
        // app info, so the test shows that the start actually persisted it.
        await using var scope = host.Services.CreateAsyncScope();
        var stored = await scope.ServiceProvider.GetRequiredService<AppInfoStorage>().Get();
        Assert.Equal(appInfo.InstallationId, stored.InstallationId);
        Assert.Equal(appInfo.InstalledVersion, stored.InstalledVersion);
    }

    [Fact]
    public async Task NextStart_KeepsInstallationAndStoredSettings()
    {
        using var host = new CoreTestHost();
        await Initialize(host);
        var service = host.Services.GetRequiredService<AppInfoService>();
        var installationId = service.AppInfo.InstallationId;
        await service.SetTheme(AppTheme.Dark);

        // The second start finds the same installed version, so launch info becomes NoUpdate, and
        // the installation id and the dark theme set between the starts survive.
        await Initialize(host);

        Assert.Equal(AppLaunchInfo.NoUpdate, service.AppInfo.LaunchInfo);
        Assert.Equal(installationId, service.AppInfo.InstallationId);
        Assert.Equal(AppTheme.Dark, service.AppInfo.Theme);
    }

    [Fact]
    public async Task EnablingTelemetry_StaysOffWhileConfigDisablesIt()
    {
        using var host = new CoreTestHost();
        await Initialize(host);
        var telemetry = host.Services.GetRequiredService<TelemetryService>();

        // The host passes --DisableTelemetry=true, so IsEnabled stays false even though the user's
        // choice is stored in AppInfo.TelemetryEnabled.
        await telemetry.SetEnabled(true);

        Assert.False(telemetry.IsEnabled);
        Assert.True(host.Services.GetRequiredService<AppInfoService>().AppInfo.TelemetryEnabled);
    }

    private static async Task Initialize(CoreTestHost host)
    {
        // The scope ends as soon as initialization finishes, and the started state remains in the
        // root provider's services.
        await using var scope = await host.StartApp();
    }
}
