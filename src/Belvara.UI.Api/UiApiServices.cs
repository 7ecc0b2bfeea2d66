/*
 * Extension methods that register UI services in the dependency-injection container. Scoped,
 * singleton and client-service registrations each pass straight to the matching AddSpidereyeBridge
 * method. Event services instead go through AddForwardRefSingleton, registered under
 * IUiEventService.
 */
using Microsoft.Extensions.DependencyInjection;

using Belvara.UI.Api.UiServices;

using Belvara.Common.Extensions;

namespace Belvara.UI.Api;

public static class UiApiServices
{
    public static IServiceCollection AddUiScoped<TService>(this IServiceCollection services)
        where TService : class
    {
        return services.AddSpidereyeBridgeScoped<TService>();
    }

    public static IServiceCollection AddUiSingleton<TService>(this IServiceCollection services)
        where TService : class
    {
        return services.AddSpidereyeBridgeSingleton<TService>();
    }

    public static IServiceCollection AddUiClientService<TService>(this IServiceCollection services)
        where TService : class
    {
        return services.AddSpidereyeBridgeClientService<TService>();
    }

    /// <summary>
    /// The IUiEventService constraint lets TService be registered under that interface as its
    /// service type.
    /// </summary>
    public static IServiceCollection AddUiEvents<TService>(this IServiceCollection services)
        where TService : class, IUiEventService
    {
        return services.AddForwardRefSingleton<IUiEventService, TService>();
    }
}
