/*
 * Registration helpers for Microsoft DI. The forward-ref methods register an implementation once
 * and expose it under further service types through a factory, so every service type resolves to
 * the same singleton or scoped instance. Conditional registration depends on a flag or the current
 * OS.
 */
using System.Runtime.InteropServices;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Belvara.Common.Extensions;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddForwardRefSingleton<TService, TImpl>(this IServiceCollection services)
        where TService : class
        where TImpl : class, TService
    {
        // TryAdd keeps a single implementation registration even when several services forward to
        // it.
        services.TryAddSingleton<TImpl>();
        // This uses Add, not TryAdd, so repeated calls stack registrations. GetServices returns
        // all of them, and GetService returns the last.
        return services.AddSingleton<TService>(sp => sp.GetRequiredService<TImpl>());
    }

    public static IServiceCollection AddForwardRefSingleton<TService, TImpl>(this IServiceCollection services, TImpl instance)
        where TService : class
        where TImpl : class, TService
    {
        // If TImpl is already registered, the given instance is not added and the existing
        // registration serves both types.
        services.TryAddSingleton(instance);
        return services.AddSingleton<TService>(sp => sp.GetRequiredService<TImpl>());
    }

    public static IServiceCollection AddForwardRefSingleton<TService1, TService2, TImpl>(this IServiceCollection services)
        where TService1 : class
        where TService2 : class
        where TImpl : class, TService1, TService2
    {
        return services
            .AddForwardRefSingleton<TService1, TImpl>()
            .AddForwardRefSingleton<TService2, TImpl>();
    }

    public static IServiceCollection AddForwardRefScoped<TService, TImpl>(this IServiceCollection services)
        where TService : class
        where TImpl : class, TService
    {
        services.TryAddScoped<TImpl>();
        // Resolved in the same scope, the forwarded service and TImpl are the same object.
        return services.AddScoped<TService>(sp => sp.GetRequiredService<TImpl>());
    }

    public static IServiceCollection AddConditionalSingleton<TService, TImpl>(this IServiceCollection services, bool condition)
        where TService : class
        where TImpl : class, TService
    {
        // When the condition is false nothing is registered, so resolving TService can fail unless
        // something else registers it.
        return condition ? services.AddSingleton<TService, TImpl>() : services;
    }

    public static IServiceCollection AddSingletonForOS<TService, TImpl>(this IServiceCollection services, OSPlatform platform)
        where TService : class
        where TImpl : class, TService
    {
        // The OS is checked once, at registration time, on the machine that runs the program.
        return services.AddConditionalSingleton<TService, TImpl>(RuntimeInformation.IsOSPlatform(platform));
    }
}
