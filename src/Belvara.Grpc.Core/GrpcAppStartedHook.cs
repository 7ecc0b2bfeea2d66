/*
 * Initializes gRPC trace logging when the application starts, then completes immediately.
 */
using System.Threading.Tasks;
using Belvara.Core.Api;
using Belvara.Grpc.Core.Tracing;

namespace Belvara.Grpc.Core;

public class GrpcAppStartedHook : IAppStartedHook
{
    public Task AppStarted()
    {
        GrpcTracing.Log.Init();

        return Task.CompletedTask;
    }
}
