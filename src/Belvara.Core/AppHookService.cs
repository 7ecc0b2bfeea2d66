/*
 * Runs the registered startup hooks one at a time in ascending order of each hook's reported
 * execution order, awaiting each hook before starting the next.
 */
using Belvara.Core.Api;

namespace Belvara.Core;

public class AppHookService
{
    private readonly IEnumerable<IAppStartedHook> _appHooks;

    public AppHookService(IEnumerable<IAppStartedHook> appHooks)
        => _appHooks = appHooks;

    public async Task AppStarted()
    {
        // OrderBy is a stable sort, so hooks reporting the same order value run in the order the
        // injected sequence yields them.
        foreach (var appHook in _appHooks.OrderBy(x => x.GetAppStartedExecutionOrder()))
            await appHook.AppStarted();
    }
}
