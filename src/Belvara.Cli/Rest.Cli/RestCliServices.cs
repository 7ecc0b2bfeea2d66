using Belvara.Cli.Api.Invoker;
using Belvara.Rest.Core;
using Belvara.Rest.Data.Models;
using Microsoft.Extensions.DependencyInjection;

namespace Belvara.Rest.Cli;

public static class RestCliServices
{
    /// <summary>
    /// Adds the REST core registrations as well, so callers need only this one call.
    /// </summary>
    public static IServiceCollection AddBelvaraRestCli(this IServiceCollection services)
    {
        return services
            .AddCliInvokerMessageConsumer<RestResponseMessageConsumer, RestResponseMessage>()
            .AddBelvaraRestCore();
    }
}
