/*
 * Builds the core layer's dependency-injection container. AddBelvaraCore is the one public entry
 * point: it turns off token signature-provider caching, loads configuration, then chains a long
 * list of registrations. Private extension helpers each group one feature area, such as auth,
 * certificates, scripting, caching or the updater. Each helper takes and returns the same
 * IServiceCollection, so all the calls chain as one expression. Several interfaces get more than
 * one registration, so a consumer that resolves an IEnumerable of one sees every implementation in
 * registration order.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Runtime.InteropServices;
using Bogus;
using Belvara.Core.Account;
using Belvara.Core.Account.Membreco;
using Belvara.Core.Api;
using Belvara.Core.Api.Auth;
using Belvara.Core.Api.Cache;
using Belvara.Core.Api.Certificates;
using Belvara.Core.Api.History;
using Belvara.Core.Api.Operations;
using Belvara.Core.Api.Projects;
using Belvara.Core.Api.Subscription;
using Belvara.Core.Api.Templating;
using Belvara.Core.Api.Utils;
using Belvara.Core.AppInfos;
using Belvara.Core.Auth;
using Belvara.Core.Auth.Handler;
using Belvara.Core.Auth.Handler.Basic;
using Belvara.Core.Auth.Handler.Common;
using Belvara.Core.Auth.Handler.GoogleServiceAccount;
using Belvara.Core.Auth.Handler.JwtProfile;
using Belvara.Core.Auth.Handler.OpenIdConnect;
using Belvara.Core.Auth.Handler.Static;
using Belvara.Core.Auth.Handler.Stateless;
using Belvara.Core.Auth.Handler.System;
using Belvara.Core.Cache;
using Belvara.Core.Certificates;
using Belvara.Core.Certificates.Handler;
using Belvara.Core.Certificates.Handler.KeyCertFile;
using Belvara.Core.Certificates.Handler.SingleFile;
using Belvara.Core.Clipboard;
using Belvara.Core.Configuration;
using Belvara.Core.Crypto;
using Belvara.Core.DirectorySettings;
using Belvara.Core.Environments;
using Belvara.Core.Exceptions;
using Belvara.Core.History;
using Belvara.Core.Importer;
using Belvara.Core.Invoker;
using Belvara.Core.Jobs;
using Belvara.Core.Operations;
using Belvara.Core.Projects;
using Belvara.Core.Scripting;
using Belvara.Core.Scripting.Declarations;
using Belvara.Core.Scripting.ModuleResolver;
using Belvara.Core.StatusMessages;
using Belvara.Core.Subscription;
using Belvara.Core.Suggestions;
using Belvara.Core.TextImporter;
using Belvara.Core.Telemetry;
using Belvara.Core.Templating;
using Belvara.Core.Templating.ScribanBelvaraApi;
using Belvara.Core.Theme;
using Belvara.Core.Updater;
using Belvara.Core.UserMessageNotifier;
using Belvara.Core.UserVariables;
using Belvara.Core.Utils;
using Belvara.Common.Extensions;
using Belvara.Data;
using Belvara.Data.Api;
using Belvara.Data.Models;
using Belvara.Data.Utils;
using Belvara.Infra;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.IdentityModel.Tokens;
using Scriban;
using TextCopy;

namespace Belvara.Core;

public static class CoreServices
{
    /// <summary>
    /// Order matters here: configuration is loaded before anything reads it, and the account and
    /// plan choice comes after the main chain so that it can replace an earlier registration.
    /// Returns the same collection it was given.
    /// </summary>
    public static IServiceCollection AddBelvaraCore(this IServiceCollection services, string[] cliArgs, bool alwaysUseProPlan = false)
    {
        // Disable signature provider caching, as we have short lived tokens and a high number of tokens in general.
        // This results in excessive memory usage caused by the tokens holding on to the signature providers.
        // https://stackoverflow.com/a/63370498.
        // https://github.com/AzureAD/azure-activedirectory-identitymodel-extensions-for-dotnet/issues/1808#issuecomment-1333649575.

        CryptoProviderFactory.DefaultCacheSignatureProviders = false;
        // The static flag sets the default for CryptoProviderFactory instances created later,
        // while the already-existing Default instance keeps its own setting, so both must be
        // switched off.
        CryptoProviderFactory.Default.CacheSignatureProviders = false;

        (var configuration, var config) = services.AddBelvaraConfig(cliArgs);

        // Many services are singletons shared app-wide, while others such as OperationService,
        // EnvironmentService, HistoryService and InvokerService are scoped, so each DI scope gets
        // its own instance. The two IAccountTokenIssuer registrations are keyed by their issuer
        // URL, and a caller picks one by passing that URL as the service key.
        services.AddSingleton<RS256Signer>()
            .AddSingleton<Faker>()
            .AddSingleton<AppInfoEvents>()
            .AddSingleton<TelemetryService>()
            .AddForwardRefSingleton<IAppStartedHook, TelemetryServiceFacade>()
            .AddSingleton<ExceptionEvents>()
            .AddSingleton<ImporterEvents>()
            .AddSingleton<AppInfoService>()
            .AddSingleton<WindowInformationService>()
            .AddSingleton<StatusMessageService>()
            .AddScoped<ImporterService>()
            .AddCachePurger<ImporterCachePurger>()
            .AddSingleton<ImporterLock>()
            .AddSingleton<LocalUserCryptoService>()
            .AddForwardRefSingleton<IAppStartedHook, ImporterEventListenerService>()
            .AddForwardRefSingleton<IOperationEvents, OperationEvents>()
            .AddScoped<IOperationDetailTypeProvider, OperationDetailTypeProvider>()
            .AddScoped<OperationDirectoryService>()
            .AddScoped<OperationCollectionService>()
            .AddScoped<EnvironmentService>()
            .AddCachePurger<ActiveEnvironmentsCachePurger>()
            .AddCachePurger<UserEnvironmentsCachePurger>()
            .AddScoped<AppInitializer>()
            .AddScoped(typeof(IHistory<,>), typeof(HistoryReader<,>))
            .AddScoped<HistoryService>()
            .AddScoped<ProjectService>()
            .AddScoped<ThemeService>()
            .AddKeyedSingleton<IAccountTokenIssuer, ProductKeyAccountTokenIssuer>("https://product-keys.example")
            .AddKeyedSingleton<IAccountTokenIssuer, MembrecoAccountTokenIssuer>("https://customers.example")
            .AddBackgroundJob<AccountRefreshJob>()
            .AddSingleton<ISubscriptionPlanService, AccountInfoSubscriptionPlanService>()
            .AddSingleton<EnvironmentEvents>()
            .AddSingleton<InvokerScopeFactory>()
            .AddScoped<InvokerService>()
            .AddForwardRefSingleton<IProjectAccessor, ProjectAccessor>()
            .AddSingleton<AppHookService>()
            .AddForwardRefSingleton<ISuggestionProvider, ScribanSuggestionService>()
            .AddSingleton<SuggestionEvents>()
            .AddForwardRefSingleton<ITemplateService, ScribanTemplateService>()
            .AddSingleton<TemplatingEvents>()
            .AddForwardRefSingleton<IExampleValueProvider, ExampleValueProvider>()
            .AddSingleton<ScribanTemplateParser>()
            .AddCache<string, Template>(new MemoryCacheOptions
            {
                SizeLimit = 5000000
            }, new MemoryCacheEntryOptions())
            .AddProjectFilesWatcher<ProjectWatcher>()
            .AddAutoUpdater()
            .AddUserMessageNotifier(!config.DisableBackgroundJobs)
            .AddBelvaraAuth()
            .AddBelvaraCertificates()
            .AddBelvaraDirectorySettings()
            .AddBelvaraData<ExceptionHandler>(config)
            .AddBelvaraLogging(configuration)
            .AddBelvaraDefaultHttpClient()
            .AddForwardRefScoped<IOperationService, OperationService>()
            .AddScoped<OperationCollectionService>()
            .AddScoped(typeof(IOperationFactory<,>), typeof(OperationFactory<,>))
            .AddForwardRefSingleton<IDataPathProvider, DataPathProvider>()
            .AddBackgroundJob<CacheCleanupJob>()
            .AddBackgroundJob<DataDirCleanupJob>()
            .AddConditionalSingleton<IAppStartedHook, BackgroundJobInvoker>(!config.DisableBackgroundJobs)
            .AddBelvaraScribanApiProviders()
            .AddBelvaraScripting()
            .AddBelvaraCaching()
            .AddBelvaraUserVariables()
            .AddRestClient<IMembrecoProductKeysClient>("https://customers.example")
            .AddProjectFilesWatcher<OperationScriptWatcher>()
            .AddSingleton<TimeProvider>(TimeProvider.System)
            .AddSingleton<ClipboardEvents>()
            .AddBelvaraTextImporters()
            .InjectClipboard();

        // The account service does nothing here, and RemoveAll drops the
        // AccountInfoSubscriptionPlanService added above. Without the removal both plan services
        // would stay registered: a single resolve would return the last one, but an IEnumerable
        // resolve would still include the account-based one.
        if (alwaysUseProPlan)
        {
            services.AddSingleton<IAccountService, NoOpAccountService>()
                .RemoveAll<ISubscriptionPlanService>()
                .AddSingleton<ISubscriptionPlanService, ProSubscriptionPlanService>();
        }
        else
        {
            // AccountService serves both as the IAccountService and as an app-started hook.
            services.AddForwardRefSingleton<IAccountService, AccountService>()
                .AddAppStartedHook<AccountService>();
        }

        return services;
    }

    /// <summary>
    /// Registers T as a singleton, built on first resolve by the factory below.
    /// </summary>
    private static IServiceCollection AddRestClient<T>(this IServiceCollection services, string baseUrl)
        where T : class
    {
        return services.AddSingleton(sp =>
        {
            // The factory runs once, so this HttpClient is held for the singleton's lifetime.
            // BaseAddress makes the relative routes declared on T resolve against baseUrl.
            var httpClient = sp.GetRequiredService<HttpClient>();
            httpClient.BaseAddress = new Uri(baseUrl);
            // RestEase generates an implementation of interface T whose methods send their
            // requests through this client.
            return RestEase.RestClient.For<T>(httpClient);
        });
    }

    /// <summary>
    /// Registers the text-importer events, a clipboard observer added through the
    /// active-project-set hook helper, and a scoped import service.
    /// </summary>
    private static IServiceCollection AddBelvaraTextImporters(this IServiceCollection services)
    {
        return services.AddSingleton<TextImporterEvents>()
            .AddActiveProjectSetHook<TextImporterClipboardObserver>()
            .AddScoped<TextImporterService>();
    }

    /// <summary>
    /// ICacheService and CachePurgerService are scoped. Six more purgers are added here, on top of
    /// those registered by the main chain and by the scripting and user-variable helpers.
    /// </summary>
    private static IServiceCollection AddBelvaraCaching(this IServiceCollection services)
    {
        return services.AddForwardRefScoped<ICacheService, CacheService>()
            .AddScoped<CachePurgerService>()
            .AddCachePurger<DataPathCachePurger>()
            .AddCachePurger<RecentProjectsCachePurger>()
            .AddCachePurger<HistoryCachePurger>()
            .AddCachePurger<DbCleanupCachePurger>()
            .AddCachePurger<AccountCachePurger>()
            .AddCachePurger<AuthStateCachePurger>();
    }

    /// <summary>
    /// Five providers share the IScribanApiProvider interface, and a collection resolve returns
    /// them in this order.
    /// </summary>
    private static IServiceCollection AddBelvaraScribanApiProviders(this IServiceCollection services)
    {
        return services.AddForwardRefSingleton<IScribanApiProvider, ScribanFakerApiProvider>()
            .AddForwardRefSingleton<IScribanApiProvider, ScribanAuthConfigApiProvider>()
            .AddForwardRefSingleton<IScribanApiProvider, ScribanEnvironmentApiProvider>()
            .AddForwardRefSingleton<IScribanApiProvider, ScribanEnvironmentDeprecatedApiProvider>()
            .AddForwardRefSingleton<IScribanApiProvider, ScribanUserVariablesApiProvider>();
    }

    /// <summary>
    /// With SizeLimit 100 and every entry sized 1, the cache holds at most 100 directory-settings
    /// entries at once.
    /// </summary>
    private static IServiceCollection AddBelvaraDirectorySettings(this IServiceCollection services)
    {
        return services.AddSingleton<DirectorySettingsEvents>()
            .AddSingleton<IDirectorySettingsTypeProvider, DirectorySettingsTypeProvider>()
            .AddSingleton<DirectorySettingsService>()
            .AddCache<string, DirectorySettingsEntry>(new MemoryCacheOptions
            {
                SizeLimit = 100
            }, new MemoryCacheEntryOptions
            {
                Size = 1
            });
    }

    /// <summary>
    /// Uses the same sizing scheme: each auth-state entry counts 1 against a limit of 50, so at
    /// most 50 states are cached at once.
    /// </summary>
    private static IServiceCollection AddBelvaraAuth(this IServiceCollection services)
    {
        return services.AddForwardRefScoped<IAuthProvider, AuthService>()
            .AddSingleton<AuthEvents>()
            .AddAppStartedHook<AuthEnvironmentObserver>()
            .AddCache<AuthStateCacheKey, AuthStateCacheEntry>(new MemoryCacheOptions
            {
                SizeLimit = 50
            }, new MemoryCacheEntryOptions
            {
                Size = 1
            })
            .AddScoped<AuthStateCachedStorage>()
            .AddAuthProvider<OpenIdConnectHandler, OpenIdConnectOptions, OpenIdConnectAuthState>()
            .AddAuthProvider<JwtProfileHandler, JwtProfileOptions, TokenAuthState>()
            .AddAuthProvider<GoogleServiceAccountHandler, GoogleServiceAccountOptions, TokenAuthState>()
            .AddAuthProvider<BasicAuthHandler, BasicAuthOptions, BasicAuthState>()
            .AddAuthProvider<StaticAuthHandler, StaticAuthOptions, StaticAuthState>()
            .AddAuthProvider<SystemCredentialsHandler, SystemCredentialsOptions, StatelessAuthState>();
    }

    /// <summary>
    /// Each call adds one more IAuthHandlerAdapter singleton, so the six calls above yield six
    /// adapters, one per options type. JwtProfile and GoogleServiceAccount both use TokenAuthState
    /// but still get separate adapters, because their options types differ. The concrete handler is
    /// registered under its generic interface for that same TOptions and TState pair.
    /// </summary>
    private static IServiceCollection AddAuthProvider<TProvider, TOptions, TState>(this IServiceCollection services)
        where TProvider : class, IAuthHandler<TOptions, TState>
        where TOptions : IEquatable<TOptions>
        where TState : IAuthState, new()
    {
        return services.AddSingleton<IAuthHandlerAdapter, AuthHandlerAdapter<TOptions, TState>>()
            .AddForwardRefSingleton<IAuthHandler<TOptions, TState>, TProvider>();
    }

    /// <summary>
    /// Registers two certificate formats, each with a handler and a matching storage hook over the
    /// same options type.
    /// </summary>
    private static IServiceCollection AddBelvaraCertificates(this IServiceCollection services)
    {
        return services.AddForwardRefScoped<ICertificateProvider, CertificateService>()
            .AddSingleton<CertificateEvents>()
            .AddCertificateHandler<SingleFileCertificateHandler, SingleFileCertificateOptions>()
            .AddCertificateStorageHook<SingleFileCertificateStorageHook, SingleFileCertificateOptions>()
            .AddCertificateHandler<KeyCertFileCertificateHandler, KeyCertFileCertificateOptions>()
            .AddCertificateStorageHook<KeyCertFileCertificateStorageHook, KeyCertFileCertificateOptions>();
    }

    /// <summary>
    /// Follows the same pattern as AddAuthProvider: one ICertificateHandlerAdapter singleton per
    /// options type, plus the handler under its generic interface.
    /// </summary>
    private static IServiceCollection AddCertificateHandler<TProvider, TOptions>(this IServiceCollection services)
        where TProvider : class, ICertificateHandler<TOptions>
        where TOptions : new()
    {
        return services.AddSingleton<ICertificateHandlerAdapter, CertificateHandlerAdapter<TOptions>>()
            .AddForwardRefSingleton<ICertificateHandler<TOptions>, TProvider>();
    }

    /// <summary>
    /// Registers the updater service, its background job, the installer, and a named download
    /// client. It also registers one IAutoUpdateInstaller per operating system, each passed to
    /// AddSingletonForOS with its OSPlatform; only macOS also gets an IAppUpdatedHook. The
    /// .Services call steps back from the client builder to the collection so the chain can
    /// continue.
    /// </summary>
    private static IServiceCollection AddAutoUpdater(this IServiceCollection services)
    {
        return services.AddSingleton<AutoUpdaterService>()
            .AddBackgroundJob<AutoUpdaterJob>()
            .AddSingleton<AutoUpdateInstaller>()
            .AddHttpClient("auto-update-download-http-client", x =>
            {
                // Three minutes instead of HttpClient's 100-second default; this applies only to
                // clients created under this name.
                x.Timeout = TimeSpan.FromMinutes(3);
            }).ConfigurePrimaryHttpMessageHandler(() => new HttpClientHandler
            {
                DefaultProxyCredentials = CredentialCache.DefaultCredentials
            })
            .Services
            .AddSingletonForOS<IAppUpdatedHook, AppUpdatedMacosHook>(OSPlatform.OSX)
            .AddSingletonForOS<IAutoUpdateInstaller, AutoUpdateInstallerMacos>(OSPlatform.OSX)
            .AddSingletonForOS<IAutoUpdateInstaller, AutoUpdateInstallerWindows>(OSPlatform.Windows)
            .AddSingletonForOS<IAutoUpdateInstaller, AutoUpdateInstallerLinux>(OSPlatform.Linux);
    }

    /// <summary>
    /// The flag goes straight to AddConditionalSingleton for the job invoker, while the notifier
    /// service and the scoped job are registered either way.
    /// </summary>
    private static IServiceCollection AddUserMessageNotifier(this IServiceCollection services, bool disableBackgroundJobs)
    {
        return services.AddConditionalSingleton<IActiveProjectSetHook, UserMessageNotifierJobInvoker>(disableBackgroundJobs)
            .AddSingleton<UserMessageNotifierService>()
            .AddScoped<UserMessageNotifierJob>();
    }

    /// <summary>
    /// Configures the client registered under string.Empty. Every request carries a User-Agent
    /// built from the app name and installed version, and the primary handler sends the current
    /// user's default credentials to proxies that ask for authentication.
    /// </summary>
    private static IServiceCollection AddBelvaraDefaultHttpClient(this IServiceCollection services)
    {
        return services.AddHttpClient(string.Empty, x =>
        {
            x.DefaultRequestHeaders.UserAgent.Add(new ProductInfoHeaderValue(AutoUpdaterService.AppName, AutoUpdaterService.InstalledVersion));
        }).ConfigurePrimaryHttpMessageHandler(() => new HttpClientHandler
        {
            DefaultProxyCredentials = CredentialCache.DefaultCredentials
        }).Services;
    }

    private static IServiceCollection AddBelvaraScripting(this IServiceCollection services)
    {
        // ScriptDocumentLoader and ScriptModuleResolver are transient, so each resolve creates a
        // new instance, while the scripting service and the runner are scoped.
        services.AddSingleton<ScriptApiDeclarationProvider>()
            .AddScoped<ScriptingService>()
            .AddTransient<ScriptDocumentLoader>()
            .AddScoped<OperationScriptRunner>()
            .AddTransient<ScriptModuleResolver>();

        // The three resolvers are registered in the order local, web, bundled, and an IEnumerable
        // resolve returns them in that same order.
        services.AddScoped<IScriptModuleResolver, ScriptLocalModuleResolver>()
            .AddScoped<IScriptModuleResolver, ScriptWebModuleResolver>()
            .AddScoped<IScriptModuleResolver, ScriptBundledModuleResolver>();

        services.AddCachePurger<ScriptingWebModuleCachePurger>();
        services.AddScriptApiProvider<CoreScriptApiProvider>();

        return services;
    }

    /// <summary>
    /// VariableService is registered through the active-project-set hook helper rather than
    /// directly, and VariableState is one shared singleton.
    /// </summary>
    private static IServiceCollection AddBelvaraUserVariables(this IServiceCollection services)
    {
        services.AddSingleton<VariableState>()
            .AddCachePurger<VariableCachePurger>()
            .AddActiveProjectSetHook<VariableService>();

        return services;
    }

    /// <summary>
    /// Every job is scoped under the common IBackgroundJob interface, so resolving all jobs from a
    /// scope yields one fresh instance of each of the four registered in this file: account
    /// refresh, auto-updater, cache cleanup and data directory cleanup.
    /// </summary>
    private static IServiceCollection AddBackgroundJob<T>(this IServiceCollection services)
        where T : class, IBackgroundJob
    {
        return services.AddScoped<IBackgroundJob, T>();
    }
}
