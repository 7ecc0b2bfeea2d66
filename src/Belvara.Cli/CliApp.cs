/*
 * Builds and runs the command line: a root command with global options and the Belvara commands,
 * parsed by System.CommandLine inside a generic host whose services are registered here. Run wires
 * up the host, the standard parsing features, the exception handler and the CLI middleware, then
 * invokes the parser with the raw arguments on the same console that was used to build the
 * options. One GlobalCliOptionConfigs instance is shared by the root command and the service
 * container, so the option objects seen at parse time and through DI are the same.
 */
using System.CommandLine;
using System.CommandLine.Builder;
using System.CommandLine.Hosting;
using System.CommandLine.IO;
using System.CommandLine.Invocation;
using System.CommandLine.Parsing;
using System.Reflection;
using Belvara.Cli.Api;
using Belvara.Cli.Api.Invoker;
using Belvara.Cli.Api.Rendering;
using Belvara.Cli.Extensions;
using Belvara.Cli.Invoker;
using Belvara.Cli.Middleware;
using Belvara.Cli.Reporter.JUnit;
using Belvara.Cli.Verbose;
using Belvara.Common.Exceptions;
using Belvara.Core;
using Belvara.Data.Api.Models;
using Belvara.Data.Models;
using Belvara.Grpc.Cli;
using Belvara.Rest.Cli;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace Belvara.Cli;

public class CliApp
{
    private readonly IConsole _console;
    private readonly GlobalCliOptionConfigs _globalConfigs;

    public CliApp()
        : this(new SystemConsole())
    {
    }

    protected CliApp(IConsole console)
    {
        // These static switches are set before any service is built, so every Belvara component
        // created later in the process starts with background jobs and file watchers turned off.
        BelvaraConfigDefaults.DisableBackgroundJobs = true;
        BelvaraConfigDefaults.DisableFileWatchers = true;
        _console = console;
        _globalConfigs = new GlobalCliOptionConfigs(console);
    }

    public RootCommand BuildRootCommand()
    {
        var cmd = new RootCommand();
        _globalConfigs.AddGlobalOptions(cmd);
        BelvaraCommands.AddBelvaraCommands(cmd, _console);
        return cmd;
    }

    /// <summary>
    /// A host is created for this invocation, and its services receive the same args that the
    /// parser gets. The middleware types are listed in this sequence after the built-in features
    /// and the exception handler.
    /// </summary>
    public async Task<int> Run(string[] args)
    {
        var parser = new CommandLineBuilder(BuildRootCommand())
            .UseHost(_ => Host.CreateDefaultBuilder(), h =>
            {
                h.ConfigureServices(s => ConfigureServices(s, args));
                ConfigureHost(h);
            })
            .UseEnvironmentVariableDirective()
            .UseHelp()
            .UseParseDirective()
            .UseTypoCorrections()
            .UseParseErrorReporting()
            .CancelOnProcessTermination()
            .UseExceptionHandler(OnException)
            .AddMiddleware<TelemetryCliMiddleware>()
            .AddMiddleware<GlobalCliOptionsMiddleware>()
            .AddScopedMiddleware<AppInitializerCliMiddleware>()
            .AddMiddleware<AppExitingEventCliMiddleware>()
            .AddMiddleware<ProjectCliMiddleware>();

        return await parser.Build().InvokeAsync(args, _console);
    }

    /// <summary>
    /// Always writes a blank line first, then turns the failure into an exit code and an error
    /// message on the error stream.
    /// </summary>
    private static void OnException(Exception ex, InvocationContext ctx)
    {
        ctx.Console.WriteLine();

        switch (ex)
        {
            case BelvaraException belvaraEx:
                ctx.ExitCode = (int)belvaraEx.CliExitCode;
                ctx.Console.WriteErrorLine(belvaraEx.LocalizedMessage);

                if (belvaraEx.ShowCliHelp)
                {
                    ctx.Console.WriteLine();
                    ctx.ShowHelp();
                }

                break;
            // Exceptions thrown through reflection arrive wrapped. The unwrapping recurses, so a
            // BelvaraException inside a TargetInvocationException still sets its own exit code and
            // help display.
            case TargetInvocationException { InnerException: not null } tgtInvEx:
                OnException(tgtInvEx.InnerException, ctx);
                break;
            // Any other exception gives exit code 1 and shows only its message.
            default:
                ctx.ExitCode = 1;
                ctx.Console.WriteErrorLine(ex.Message);
                break;
        }
    }

    /// <summary>
    /// Everything is registered on one collection, and that collection is finally passed to
    /// AddBelvaraCommands. The verbose console and the verbose terminal are both created by the
    /// single VerboseTerminalFactory, and the rendering terminal is taken from the registered
    /// IConsole.
    /// </summary>
    protected virtual void ConfigureServices(IServiceCollection services, string[] args)
    {
        BelvaraCommands.AddBelvaraCommands(services
            .AddBelvaraCore(args)
            .AddBelvaraGrpcCli()
            .AddBelvaraRestCli()
            .AddSingleton<IdentityModel.OidcClient.Browser.IBrowser, CliBrowser>()
            .AddSingleton<OperationPathResolver>()
            .AddScoped<AppInitializerCliMiddleware>()
            .AddScoped<TelemetryCliMiddleware>()
            .AddScoped<ProjectCliMiddleware>()
            .AddScoped<GlobalCliOptionsMiddleware>()
            .AddScoped<AppExitingEventCliMiddleware>()
            .AddSingleton<VerboseNoOpTerminal>()
            .AddSingleton<VerboseDelegateTerminal>()
            .AddSingleton<VerboseTerminalFactory>()
            .AddSingleton<IVerboseConsole>(
                sp => sp.GetRequiredService<VerboseTerminalFactory>().CreateConsole())
            .AddSingleton<IVerboseTerminal>(
                sp => sp.GetRequiredService<VerboseTerminalFactory>().CreateTerminal())
            .AddSingleton<GlobalCliOptions>()
            .AddSingleton(_globalConfigs)
            .AddScoped<CliOperationInvoker>()
            .AddScoped<CliCollectionInvoker>()
            .AddScoped<CliOperationObserverBag>()
            .AddSingleton<System.CommandLine.Rendering.ITerminal>(
                sp => System.CommandLine.Rendering.Terminal.GetTerminal(sp.GetRequiredService<IConsole>())!)
            .AddCliOperationInvokerObserver<ResultConsumer>()
            .AddCliOperationInvokerObserver<JUnitReporter>()
            .AddCliInvokerMessageConsumer<CliInvokerTracingConsumer, TraceMessage>()
            .AddCliInvokerMessageConsumer<CliInvokerTestConsumer, TestResultMessage>());
    }

    /// <summary>
    /// This is an empty hook that subclasses can override to adjust the host builder after services
    /// are configured.
    /// </summary>
    protected virtual void ConfigureHost(IHostBuilder hostBuilder)
    {
    }
}
