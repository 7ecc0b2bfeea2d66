/*
 * Registers storage hook and file watcher implementations with the dependency injection container.
 * For operation, import stream and certificate hooks, each call adds two registrations: a
 * non-generic adapter closed over the hook's type arguments, and the typed hook T that the
 * adapter's constructor needs. History hooks and the project files watcher are registered without
 * an adapter.
 */
using Belvara.Common.Extensions;
using Belvara.Data.Api.FileSystem;
using Belvara.Data.Api.StorageHooks;
using Microsoft.Extensions.DependencyInjection;

namespace Belvara.Data.Api;

public static class DataApiServices
{
    /// <summary>
    /// Registers OperationStorageHookAdapter as an IOperationStorageHookAdapter and T as the
    /// IOperationStorageHook its constructor takes, both scoped. AddScoped appends rather than
    /// replaces, so calling this once per invoker gives one adapter per call when all
    /// IOperationStorageHookAdapter services are resolved.
    /// </summary>
    public static IServiceCollection AddOperationStorageHook<T, TOperationDetails, TRequest>(
        this IServiceCollection services)
        where T : class, IOperationStorageHook<TOperationDetails, TRequest>
        where TOperationDetails : new()
        where TRequest : new()
    {
        return services
            .AddScoped<IOperationStorageHookAdapter, OperationStorageHookAdapter<TOperationDetails, TRequest>>()
            .AddForwardRefScoped<IOperationStorageHook<TOperationDetails, TRequest>, T>();
    }

    /// <summary>
    /// Same pairing as AddOperationStorageHook, for import stream hooks.
    /// </summary>
    public static IServiceCollection AddImportStreamStorageHook<T, TOptions>(
        this IServiceCollection services)
        where T : class, IImportStreamStorageHook<TOptions>
        where TOptions : new()
    {
        return services
            .AddScoped<IImportStreamStorageHookAdapter, ImportStreamStorageHookAdapter<TOptions>>()
            .AddForwardRefScoped<IImportStreamStorageHook<TOptions>, T>();
    }

    public static IServiceCollection AddCertificateStorageHook<T, TOptions>(
        this IServiceCollection services)
        where T : class, ICertificateStorageHook<TOptions>
        where TOptions : new()
    {
        return services
            .AddScoped<ICertificateStorageHookAdapter, CertificateStorageHookAdapter<TOptions>>()
            .AddForwardRefScoped<ICertificateStorageHook<TOptions>, T>();
    }

    /// <summary>
    /// Singleton, unlike the hooks, which are scoped.
    /// </summary>
    public static IServiceCollection AddProjectFilesWatcher<T>(this IServiceCollection services) where T : class, IProjectFilesWatcher
    {
        return services.AddForwardRefSingleton<IProjectFilesWatcher, T>();
    }

    /// <summary>
    /// No adapter here, because IHistoryStorageHook already extends IAdapter&lt;string&gt;.
    /// </summary>
    public static IServiceCollection AddHistoryStorageHook<T>(
        this IServiceCollection services)
        where T : class, IHistoryStorageHook
    {
        return services.AddForwardRefScoped<IHistoryStorageHook, T>();
    }
}
