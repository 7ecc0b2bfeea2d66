/*
 * Registers plug-in implementations with Microsoft dependency injection through generic extension
 * methods on IServiceCollection. Most methods pair a concrete type T with a closed generic adapter
 * that exposes it through a non-generic interface such as IImporterAdapter, so consumers can
 * resolve registered plug-ins of a kind without knowing their type arguments. Each method returns
 * the same collection, so calls can be chained. Importers, invoker factories, template providers,
 * cache purgers and tracer factories are registered as scoped, while hooks, directory settings
 * providers and script API providers are singletons.
 */
using Belvara.Common.Extensions;
using Belvara.Core.Api.Cache;
using Belvara.Core.Api.DirectorySettings;
using Belvara.Core.Api.Importer;
using Belvara.Core.Api.Invoker;
using Belvara.Core.Api.Invoker.State;
using Belvara.Core.Api.Operations;
using Belvara.Core.Api.Projects;
using Belvara.Core.Api.Scripting;
using Belvara.Core.Api.TextImporter;
using Belvara.Core.Api.Tracing;
using Microsoft.Extensions.DependencyInjection;

namespace Belvara.Core.Api;

public static class CoreApiServices
{
    /// <summary>
    /// TInvokerState appears only in the adapter type and not in T's interface constraint, so
    /// callers must name it explicitly for the adapter to be closed.
    /// </summary>
    public static IServiceCollection AddInvokerFactory<T, TOperationOptions, TInvoker, TRequest, TInvokerEventTracer, TInvokerState>(this IServiceCollection services)
        where T: class, IOperationInvokerFactory<TOperationOptions, TInvoker, TRequest, TInvokerEventTracer>
        where TOperationOptions : new()
        where TInvoker : IInvoker<TRequest>
        where TRequest : new()
        where TInvokerEventTracer : InvokerEventTracer
        where TInvokerState : OperationInvokerState, new()
    {
        // AddScoped adds a registration rather than replacing one, so each call contributes
        // another IOperationInvokerFactoryAdapter. Resolving IEnumerable of the adapter yields all
        // of them, while resolving a single adapter gives the last one registered.
        return services
            .AddScoped<IOperationInvokerFactoryAdapter, OperationInvokerFactoryAdapter<TOperationOptions, TInvoker, TRequest, TInvokerEventTracer, TInvokerState>>()
            .AddForwardRefScoped<IOperationInvokerFactory<TOperationOptions, TInvoker, TRequest, TInvokerEventTracer>, T>();
    }

    /// <summary>
    /// T is registered under both the non-generic IImporter and its closed generic interface, so it
    /// can be resolved through either one.
    /// </summary>
    public static IServiceCollection AddImporter<T, TOptions, TOperationDetails, TRequest>(this IServiceCollection services)
        where T : class, IImporter<TOptions, TOperationDetails, TRequest>
        where TOptions : new()
        where TOperationDetails : new()
        where TRequest : new()
    {
        return services
            .AddScoped<IImporterAdapter, ImporterAdapter<TOptions, TOperationDetails, TRequest>>()
            .AddForwardRefScoped<IImporter, T>()
            .AddForwardRefScoped<IImporter<TOptions, TOperationDetails, TRequest>, T>();
    }

    /// <summary>
    /// The concrete T is registered as scoped first. The adapter's type arguments include T itself,
    /// and it goes through AddForwardRefScoped rather than plain AddScoped as in the other methods.
    /// </summary>
    public static IServiceCollection AddTextImporter<T, TOperationDetails, TRequest>(this IServiceCollection services)
        where T : class, ITextImporter<TOperationDetails, TRequest>
        where TOperationDetails : new()
        where TRequest : new()
    {
        return services
            .AddScoped<T>()
            .AddForwardRefScoped<ITextImporter<TOperationDetails, TRequest>, T>()
            .AddForwardRefScoped<ITextImporterAdapter, TextImporterAdapter<T, TOperationDetails, TRequest>>();
    }

    /// <summary>
    /// The hook is a singleton, and several hooks can be added side by side under IAppStartedHook.
    /// </summary>
    public static IServiceCollection AddAppStartedHook<T>(this IServiceCollection services)
        where T : class, IAppStartedHook
    {
        return services
            .AddForwardRefSingleton<IAppStartedHook, T>();
    }

    public static IServiceCollection AddActiveProjectSetHook<T>(this IServiceCollection services)
        where T : class, IActiveProjectSetHook
    {
        return services
            .AddForwardRefSingleton<IActiveProjectSetHook, T>();
    }

    /// <summary>
    /// The provider and its adapter are both singletons. Unlike AddImporter, TOptions has no new()
    /// constraint here.
    /// </summary>
    public static IServiceCollection AddDirectorySettingsProvider<T, TOptions, TOperationDetails, TRequest>(this IServiceCollection services)
        where T : class, IDirectorySettingsProvider<TOptions, TOperationDetails, TRequest>
        where TOperationDetails : new()
        where TRequest : new()
    {
        return services
            .AddForwardRefSingleton<IDirectorySettingsProvider<TOptions, TOperationDetails, TRequest>, T>()
            .AddSingleton<IDirectorySettingsProviderAdapter, DirectorySettingsProviderAdapter<TOptions, TOperationDetails, TRequest>>();
    }

    public static IServiceCollection AddOperationTemplateProvider<T, TOperationDetails, TRequest>(this IServiceCollection services)
        where T : class, IOperationTemplateProvider<TOperationDetails, TRequest>
        where TOperationDetails : new()
        where TRequest : new()
    {
        return services
            .AddForwardRefScoped<IOperationTemplateProvider<TOperationDetails, TRequest>, T>()
            .AddScoped<IOperationTemplateProviderAdapter, OperationTemplateProviderAdapter<TOperationDetails, TRequest>>();
    }

    /// <summary>
    /// A single call registers T under both the generic and the non-generic IScriptApiProvider.
    /// </summary>
    public static IServiceCollection AddScriptApiProvider<T, TOperationDetails, TRequest>(this IServiceCollection services)
        where T : class, IScriptApiProvider<TOperationDetails, TRequest>
        where TOperationDetails : new()
        where TRequest : new()
    {
        return services
            .AddForwardRefSingleton<IScriptApiProvider<TOperationDetails, TRequest>, IScriptApiProvider, T>();
    }

    /// <summary>
    /// This overload is for providers that implement only the non-generic interface.
    /// </summary>
    public static IServiceCollection AddScriptApiProvider<T>(this IServiceCollection services)
        where T : class, IScriptApiProvider
    {
        return services
            .AddForwardRefSingleton<IScriptApiProvider, T>();
    }

    public static IServiceCollection AddCachePurger<T>(this IServiceCollection services)
        where T : class, ICachePurger
    {
        return services
            .AddForwardRefScoped<ICachePurger, T>();
    }

    /// <summary>
    /// Mirrors AddInvokerFactory: a scoped adapter is closed over the tracer, details and request
    /// types, and T is registered under the generic factory interface.
    /// </summary>
    public static IServiceCollection AddInvokerTracerFactory<T, TInvokerTracer, TOperationDetails, TRequest>(this IServiceCollection services)
        where T : class, IInvokerTracerFactory<TInvokerTracer, TOperationDetails, TRequest>
        where TInvokerTracer : InvokerEventTracer
        where TOperationDetails : new()
        where TRequest : new()
    {
        return services
            .AddScoped<IInvokerTracerFactoryAdapter, InvokerTracerFactoryAdapter<TInvokerTracer, TOperationDetails, TRequest>>()
            .AddForwardRefScoped<IInvokerTracerFactory<TInvokerTracer, TOperationDetails, TRequest>, T>();
    }
}
