/*
 * In end-to-end test mode, marks the tour as taken once the app has started. It resolves the
 * app-info service from a new async scope, which is disposed after the call.
 */
using System.Threading.Tasks;
using Belvara.Core.Api;
using Belvara.Core.AppInfos;
using Microsoft.Extensions.DependencyInjection;

namespace Belvara.UI.Utils.E2ETest;

public class E2EAppStartedHook : IAppStartedHook
{
    private readonly IServiceScopeFactory _scopeFactory;

    public E2EAppStartedHook(IServiceScopeFactory scopeFactory)
    {
        _scopeFactory = scopeFactory;
    }

    public async Task AppStarted()
    {
        await using var scope = _scopeFactory.CreateAsyncScope();
        var appInfoService = scope.ServiceProvider.GetRequiredService<AppInfoService>();

        await appInfoService.SetHasTakenTour();
    }
}
