/*
 * Registers the gRPC operation UI service with UI scope, then adds the core gRPC registrations and
 * returns the same collection for chaining.
 */
using Belvara.Grpc.Core;
using Belvara.Grpc.UI.Invoker;
using Belvara.UI.Api;
using Microsoft.Extensions.DependencyInjection;

namespace Belvara.Grpc.UI;

public static class GrpcUiServices
{
    public static IServiceCollection AddBelvaraGrpcUi(this IServiceCollection services)
    {
        return services
            .AddUiScoped<GrpcOperationUiService>()

            .AddBelvaraGrpcCore();
    }
}
