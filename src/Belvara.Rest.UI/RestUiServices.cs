/*
 * AddBelvaraRestUi registers RestOperationUiService through AddUiScoped, then chains
 * AddBelvaraRestCore and returns the resulting collection so callers can keep chaining.
 */
using Belvara.Rest.Core;
using Belvara.Rest.UI.Invoker;
using Microsoft.Extensions.DependencyInjection;
using Belvara.UI.Api;

namespace Belvara.Rest.UI;

public static class RestUiServices
{
    public static IServiceCollection AddBelvaraRestUi(this IServiceCollection services)
    {
        return services
            .AddUiScoped<RestOperationUiService>()
            .AddBelvaraRestCore();
    }
}
