using Belvara.Cli.Api.Invoker;
using Belvara.Grpc.Core;
using Belvara.Grpc.Data.Models;
using Microsoft.Extensions.DependencyInjection;

namespace Belvara.Grpc.Cli;

public static class GrpcCliServices
{
    /// <summary>
    /// Adds the gRPC core registrations as well, so callers need only this one call.
    /// </summary>
    public static IServiceCollection AddBelvaraGrpcCli(this IServiceCollection services)
    {
        return services
            .AddCliInvokerMessageConsumer<GrpcResponseMessageConsumer, GrpcResponseMessage>()
            .AddBelvaraGrpcCore();
    }
}
