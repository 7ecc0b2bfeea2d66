/*
 * Initializes the REST tracing log once the application reports it has started.
 */
using Belvara.Core.Api;
using Belvara.Rest.Core.Tracing;

namespace Belvara.Rest.Core;

public class RestAppStartedHook : IAppStartedHook
{
    public Task AppStarted()
    {
        RestTracing.Log.Init();
        return Task.CompletedTask;
    }
}
