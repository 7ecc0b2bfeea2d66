/*
 * Registers the data layer in dependency injection: file system services, the project file
 * watcher, the exception handler type given by the caller, the storage classes, the global
 * database context and the infrastructure services.
 */
using Belvara.Common.Extensions;
using Belvara.Common.Utils;
using Belvara.Data.Exceptions;
using Belvara.Data.FileSystem;
using Belvara.Data.FileSystem.FileWatcher;
using Belvara.Infra;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using System.IO.Abstractions;

namespace Belvara.Data;

public static class DataServices
{
    public static IServiceCollection AddBelvaraData<TExHandler>(this IServiceCollection services, Models.BelvaraConfig config) where TExHandler : class, IExceptionHandler
    {
        return services
            .AddSingleton(JsonUtil.DefaultJsonOptions)
            .AddSingleton<IFileSystem, System.IO.Abstractions.FileSystem>()
            .AddSingleton<Api.FileSystem.IPathProvider>(PathProvider.Provider)
            .AddSingleton<Api.FileSystem.IFileService, FileService>()

            .AddConditionalSingleton<IProjectFileWatcherService, ProjectFileWatcherService>(!config.DisableFileWatchers)
            .AddConditionalSingleton<IProjectFileWatcherService, NoOpProjectFileWatcherService>(config.DisableFileWatchers)

            .AddForwardRefSingleton<IExceptionHandler, TExHandler>()

            .AddScoped<RecentProjectsStorage>()
            .AddScoped<ProjectStorage>()
            .AddScoped<CertificateStorage>()
            .AddScoped<ImportStreamStorage>()
            .AddScoped<AuthStateStorage>()
            .AddScoped<OperationStorage>()
            .AddScoped<OperationDirectoryStorage>()
            .AddScoped<OperationCollectionStorage>()
            .AddScoped<OperationScriptStorage>()
            .AddScoped<EnvironmentStorage>()
            .AddSingleton<ProcessEnvironmentAccessor>()
            .AddScoped<AppInfoStorage>()
            .AddScoped<ActiveEnvironmentStorage>()
            .AddScoped<HistoryStorage>()
            .AddScoped<CacheStorage>()
            .AddScoped<UserVariableStorage>()
            .AddScoped<WindowInformationStorage>()
            .AddScoped<DbInitializer>()
            .AddSingleton<DirectorySettingsStorage>()
            .AddSingleton<GlobalDbConfiguration>()

            .AddDbContext<GlobalDbContext>(
                (sp, options) => sp.GetRequiredService<GlobalDbConfiguration>().Configure(options),
                contextLifetime: ServiceLifetime.Scoped,
                optionsLifetime: ServiceLifetime.Scoped
            )

            .AddBelvaraInfra();
    }
}
