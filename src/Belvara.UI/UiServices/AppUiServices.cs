/*
 * Builds the application's dependency-injection container and then drives the desktop UI's startup
 * on that container. BuildServices registers the core, importer, gRPC and REST layers, then the UI
 * mappers, event services, UI services and client services, and wraps the resulting root provider.
 * RunApp must be called next: it configures the SpiderEye Application, runs app initialization and
 * reads the theme, creates the main window, navigates it to the launch page or to a project,
 * registers the event services and enters the UI loop. Every step resolves from the one shared
 * provider, which Dispose releases at the end.
 */
using System.Globalization;
using IdentityModel.OidcClient.Browser;
using Belvara.Core;
using Belvara.Core.Models;
using Belvara.Core.Theme;
using Belvara.Common;
using Belvara.Core.AppInfos;
using Belvara.Core.Projects;
using Belvara.Data.Api.FileSystem;
using Belvara.Data.Exceptions;
using Belvara.Grpc.UI;
using Belvara.Importer;
using Belvara.Rest.UI;
using Belvara.UI.Account;
using Belvara.UI.Api;
using Belvara.UI.Api.UiServices;
using Belvara.UI.Certificates;
using Belvara.UI.Utils;
using Belvara.UI.Utils.E2ETest;
using Belvara.UI.StatusBar;
using Belvara.UI.ClientServices;
using Belvara.UI.Auth;
using Belvara.UI.DirectorySettings;
using Belvara.UI.Environments;
using Belvara.UI.Errors;
using Belvara.UI.Suggestions;
using Belvara.UI.Mapping;
using Belvara.UI.Menu;
using Belvara.UI.Operations;
using Belvara.UI.Projects;
using Belvara.UI.TextImporter;
using Belvara.UI.Updater;
using Belvara.UI.UserMessage;
using Belvara.UI.Importer;
using Belvara.UI.Cache;
using Belvara.UI.History;
using Belvara.UI.Invoker;
using Belvara.UI.ProjectImporters;
using Belvara.UI.Resources;
using Belvara.UI.Scripting;
using Belvara.UI.Telemetry;
using Belvara.UI.Theme;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using SpiderEye;
using SpiderEye.Native;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using JsonElement = System.Text.Json.JsonElement;

namespace Belvara.UI.UiServices;

public class AppUiServices : IDisposable
{
    /// <summary>
    /// Root provider owned by this instance. Every singleton resolved here, including the
    /// WindowService, lives until Dispose.
    /// </summary>
    private readonly ServiceProvider _serviceProvider;

    /// <summary>
    /// Private, so instances come only from BuildServices. WindowService is resolved once here, so
    /// RunApp and OpenProject both use that same singleton.
    /// </summary>
    private AppUiServices(ServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
        WindowService = _serviceProvider.GetRequiredService<WindowService>();
    }

    public WindowService WindowService { get; }

    /// <summary>
    /// The command-line args reach only AddBelvaraCore. The lower layers are registered first, then
    /// the UI types. The UI layer's own types come after them.
    /// </summary>
    public static AppUiServices BuildServices(string[] args)
    {
        var serviceCollection = new ServiceCollection();

        serviceCollection.AddBelvaraCore(args);
        serviceCollection.AddBelvaraProjectImporters();
        serviceCollection.AddBelvaraGrpcUi();
        serviceCollection.AddBelvaraRestUi();

        // Main UI
        serviceCollection.AddSingleton<JsonElementNewtonsoftConverter>();
        serviceCollection.AddSingleton<WindowService>();
        serviceCollection.AddSingleton<WindowAccessor>();
        serviceCollection.AddSingleton<AppMenuBuilder>();
        serviceCollection.AddSingleton<RoutingUtil>();
        serviceCollection.AddSingleton<UiErrorMapper>();
        // IBrowser is the OidcClient browser abstraction, so the OIDC client gets UiBrowser when
        // it resolves that interface.
        serviceCollection.AddSingleton<IBrowser, UiBrowser>();

        serviceCollection.AddSingleton<AppInfoMapper>();
        serviceCollection.AddSingleton<AuthMapper>();
        serviceCollection.AddSingleton<CacheMapper>();
        serviceCollection.AddSingleton<CertificateMapper>();
        serviceCollection.AddSingleton<DirectorySettingsMapper>();
        serviceCollection.AddSingleton<EnvironmentMapper>();
        serviceCollection.AddSingleton<HistoryMapper>();
        serviceCollection.AddSingleton<ImporterMapper>();
        serviceCollection.AddSingleton<OperationMapper>();
        serviceCollection.AddSingleton<OperationCollectionMapper>();
        serviceCollection.AddSingleton<ProjectMapper>();
        serviceCollection.AddSingleton<SuggestionMapper>();
        serviceCollection.AddSingleton<TextImporterMapper>();
        serviceCollection.AddSingleton<ProjectImporterMapper>();
        serviceCollection.AddSingleton<WindowInformationMapping>();

        serviceCollection.AddUiEvents<DirectorySettingsUiEvents>();
        serviceCollection.AddUiEvents<EnvironmentUiEvents>();
        serviceCollection.AddUiEvents<SuggestionUiEvents>();
        serviceCollection.AddUiEvents<AuthUiEvents>();
        serviceCollection.AddUiEvents<AppInfoUiEvents>();
        serviceCollection.AddUiEvents<StatusBarUiEvents>();
        serviceCollection.AddUiEvents<CertificateUiEvents>();
        serviceCollection.AddUiEvents<ProjectUiAccessorEvents>();
        serviceCollection.AddUiEvents<ImporterUiEvents>();
        serviceCollection.AddUiEvents<OperationUiEvents>();
        serviceCollection.AddUiEvents<ErrorUiEvents>();
        serviceCollection.AddUiEvents<UpdateUiEvents>();
        serviceCollection.AddUiEvents<UserMessageNotifierUiEvents>();
        serviceCollection.AddUiEvents<TextImporterUiEvents>();

        serviceCollection.AddUiSingleton<TelemetryUiService>();
        serviceCollection.AddUiSingleton<UpdateUiService>();
        serviceCollection.AddUiSingleton<ProjectUiAccessor>();
        serviceCollection.AddUiSingleton<InvokerUiService>();
        serviceCollection.AddUiSingleton<CollectionInvokerUiService>();
        serviceCollection.AddUiSingleton<BrowserUiService>();
        serviceCollection.AddUiSingleton<DataPathUiService>();
        serviceCollection.AddUiSingleton<DirectorySettingsUiService>();
        serviceCollection.AddUiSingleton<XmlUiService>();
        serviceCollection.AddUiSingleton<PathUiService>();
        serviceCollection.AddUiSingleton<WindowUiStorage>();

        serviceCollection.AddUiScoped<AppInfoUiService>();
        serviceCollection.AddUiScoped<ProjectUiService>();
        serviceCollection.AddUiScoped<RecentProjectsUiService>();
        serviceCollection.AddUiScoped<OperationUiService>();
        serviceCollection.AddUiScoped<OperationCollectionUiService>();
        serviceCollection.AddUiScoped<ImporterUiService>();
        serviceCollection.AddUiScoped<AuthUiService>();
        serviceCollection.AddUiScoped<AccountUiService>();
        serviceCollection.AddUiScoped<CachePurgerUiService>();
        serviceCollection.AddUiScoped<CertificateUiService>();
        serviceCollection.AddUiScoped<EnvironmentUiService>();
        serviceCollection.AddUiScoped<SuggestionUiService>();
        serviceCollection.AddUiScoped<HistoryUiService>();
        serviceCollection.AddUiScoped<ThemeUiService>();
        serviceCollection.AddUiScoped<ScriptingUiService>();
        serviceCollection.AddUiScoped<TextImporterUiService>();
        serviceCollection.AddUiScoped<ProjectImporterUiService>();
        serviceCollection.AddUiScoped<TourUiService>();
        serviceCollection.AddUiScoped<UserMessageUiService>();

        // Client services
        serviceCollection.AddUiClientService<IUpdateClientService>();
        serviceCollection.AddUiClientService<IInvokerClientService>();
        serviceCollection.AddUiClientService<IAuthClientService>();
        serviceCollection.AddUiClientService<IAppInfoClientService>();
        serviceCollection.AddUiClientService<ICertificateClientService>();
        serviceCollection.AddUiClientService<IEnvironmentClientService>();
        serviceCollection.AddUiClientService<ISuggestionClientService>();
        serviceCollection.AddUiClientService<ITextImporterClientService>();
        serviceCollection.AddUiClientService<IRouterClientService>();
        serviceCollection.AddUiClientService<IQuickActionsClientService>();
        serviceCollection.AddUiClientService<IProjectClientService>();
        serviceCollection.AddUiClientService<IImporterClientService>();
        serviceCollection.AddUiClientService<IOperationClientService>();
        serviceCollection.AddUiClientService<IOperationCollectionInvokerClientService>();
        serviceCollection.AddUiClientService<IDirectorySettingsClientService>();
        serviceCollection.AddUiClientService<IStatusBarClientService>();
        serviceCollection.AddUiClientService<IProjectImporterClientService>();
        serviceCollection.AddUiClientService<IErrorClientService>();
        serviceCollection.AddUiClientService<IUserMessageNotifierClientService>();
        serviceCollection.AddUiClientService<ITourClientService>();
        // Runs after every other registration, so it receives the complete collection.
        E2ETestUtil.Setup(serviceCollection);

        // Default options leave scope validation and build-time validation off. A missing
        // dependency therefore shows up only when that type is first resolved, not here.
        var serviceProviderOptions = new ServiceProviderOptions();
        return new AppUiServices(serviceCollection.BuildServiceProvider(serviceProviderOptions));
    }

    public void RunApp(string? project)
    {
        // Needs to be run on every app start to initialize the exception handling
        _serviceProvider.GetRequiredService<IEnumerable<IExceptionHandler>>();

        SpiderEyeInitializer.Init();

        // The converters and the error mapper must be set before any window exists, because
        // SpiderEye uses them for all traffic between the UI and .NET.
        Application.AddJsonConverter(_serviceProvider.GetRequiredService<JsonElementNewtonsoftConverter>());
        // Enums cross to the UI as camel-cased names. For example, ExitCodes.CouldNotFindProject
        // serializes as "couldNotFindProject", not as its number.
        Application.AddJsonConverter(new StringEnumConverter { NamingStrategy = new CamelCaseNamingStrategy() });
        Application.ErrorMapper = _serviceProvider.GetRequiredService<UiErrorMapper>();
        Application.WindowInfoStorage = _serviceProvider.GetRequiredService<WindowUiStorage>();

        var logger = _serviceProvider.GetRequiredService<ILogger<AppUiServices>>();
        // SpiderEye's internal errors are only logged as warnings; they do not stop the app.
        Application.InternalError += (_, args) => logger.LogWarning(args.Exception, "SpiderEye internal error: {Msg}", args.Message);

        // UI files are served from embedded resources under this path, with index.html as the
        // entry page.
        Application.ContentProvider = new EmbeddedContentProvider("angular/dist/belvara/browser", "index.html");
        // Initialize runs before the theme is read, and both happen inside the lambda passed to
        // RunInNewScope. Only the theme value is returned from it.
        var theme = _serviceProvider.RunInNewScope(sp =>
        {
            sp.GetRequiredService<AppInitializer>().Initialize(AppKind.Ui);
            return sp.GetRequiredService<ThemeService>().Theme;
        });
        // The theme is applied before CreateMainWindow, so the main window already uses it when it
        // is created.
        WindowService.ApplyTheme(theme);

        var createdMainWindow = WindowService.CreateMainWindow();

        // Needs the created main window to register the data-directory mapping. It must therefore
        // follow CreateMainWindow.
        _serviceProvider.GetRequiredService<DataPathUiService>().Initialize(createdMainWindow);

        // With no project argument the main window shows the launch page. Otherwise the project's
        // existence is checked first.
        if (project is null)
        {
            WindowService.NavigateMainWindowToLaunch();
        }
        else
        {
            OpenProject(project);
        }

        // Register ui event services, must be done after the main window has been created. Otherwise, creating new windows will
        // create new instances of the services.
        InitEventServices();

        // Starts the SpiderEye UI loop with the main window, after all setup above has completed.
        Application.Run(createdMainWindow);
    }

    public void Dispose()
    {
        _serviceProvider.Dispose();
    }

    /// <summary>
    /// The message is formatted with the current culture. For example, the template "Missing {0}"
    /// with the argument "a.proj" gives "Missing a.proj". It is then logged with the exit code,
    /// written and flushed to stderr, and shown in a message box. Finally the app-exiting event is
    /// raised.
    /// </summary>
    internal void ExitWithError(ExitCodes exitCode, string msgTemplate, params object[] msgArgs)
    {
        var msg = string.Format(CultureInfo.CurrentCulture, msgTemplate, msgArgs);
        _serviceProvider.GetRequiredService<ILogger<AppUiServices>>().LogError("Exited Belvara with error {Code}: {Msg}", exitCode, msg);
        Console.Error.WriteLine(msg);
        Console.Error.Flush();
        MessageBox.Show(msg);
        AppEvents.OnAppExiting();

        // Ends the process using the enum's integer value as the exit code. This call does not
        // return to the caller.
        Environment.Exit((int)exitCode);
    }

    private void OpenProject(string project)
    {
        // ProjectService is resolved and used through RunInNewScope; only the bool result leaves
        // the lambda.
        var couldFindProject = _serviceProvider
            .RunInNewScope<ProjectService, bool>(projectService => projectService.ProjectExists(project));
        if (!couldFindProject)
        {
            Console.WriteLine("Project does not exist");
            // The project path fills the error template's placeholder.
            ExitWithError(ExitCodes.CouldNotFindProject, Strings.Errors_CouldNotFindProject, project);
            return;
        }

        WindowService.NavigateMainWindowToProjectOpener(project);
    }

    /// <summary>
    /// Resolves every registered IUiEventService and calls Register once on each. If none are
    /// registered, nothing happens.
    /// </summary>
    private void InitEventServices()
    {
        var eventServices = _serviceProvider.GetRequiredService<IEnumerable<IUiEventService>>();
        foreach (var eventService in eventServices)
        {
            eventService.Register();
        }
    }
}
