/*
 * Connects the CLI's command tree to dependency injection in two steps. One AddBelvaraCommands
 * overload registers every command class as a transient service. The other builds the
 * System.CommandLine tree of groups and subcommands, and each handler resolves its class from the
 * IHost found in the binding context. Subcommand handlers copy parsed option and argument values
 * onto the resolved instance before calling Invoke, so the service registration must already be in
 * place before any command runs. The other extension methods look at a command's full name to
 * report its project requirement, its config options, whether it is a help-style group and a usage
 * example.
 */
using System.CommandLine;
using System.CommandLine.Invocation;
using System.CommandLine.NamingConventionBinder;
using System.CommandLine.Rendering;
using Belvara.Cli.Api;
using Belvara.Cli.Commands;
using Belvara.Cli.Commands.Collections;
using Belvara.Cli.Commands.Environments;
using Belvara.Cli.Commands.Operations;
using Belvara.Cli.Commands.Projects;
using Belvara.Cli.Extensions;
using Belvara.CliGenerator.Abstractions;
using Belvara.Data.Models;
using ArgumentArity = System.CommandLine.ArgumentArity;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace Belvara.Cli;

public static class BelvaraCommands
{
    /// <summary>
    /// Registers each command class as transient, so every run resolves a fresh instance and
    /// properties set by one handler never carry over into another. Returns the same collection so
    /// calls can be chained.
    /// </summary>
    public static IServiceCollection AddBelvaraCommands(this IServiceCollection services)
    {
        services.AddTransient<CollectionCommand>();
        services.AddTransient<EnvironmentCommand>();
        services.AddTransient<ExitCodesCommand>();
        services.AddTransient<HelpCommand>();
        services.AddTransient<InfoCommand>();
        services.AddTransient<OperationCommand>();
        services.AddTransient<ProjectCommand>();
        services.AddTransient<VersionCommand>();
        services.AddTransient<InvokeCollectionCommand>();
        services.AddTransient<GetActiveEnvironmentCommand>();
        services.AddTransient<ListEnvironmentsCommand>();
        services.AddTransient<SetActiveEnvironmentCommand>();
        services.AddTransient<InvokeOperationCommand>();
        services.AddTransient<CreateProjectCommand>();

        return services;
    }

    /// <summary>
    /// Builds the tree on rootCommand in two stages: eight top-level commands first, then the
    /// invoke, get-active, list, set-active and create subcommands under their groups. The console
    /// is passed on to CliOptionsReader.ToOption for the generated config options. Nothing is
    /// resolved here, because each handler looks up its service only when the parser selects that
    /// command.
    /// </summary>
    public static void AddBelvaraCommands(this Command rootCommand, IConsole console)
    {
        var collectionCommand = new Command("collection", "Collection related commands");
        // Top-level handlers take no parsed values and only resolve and invoke their service.
        // GetRequiredService throws if the IHost or the command class was never registered.
        collectionCommand.Handler = CommandHandler.Create<InvocationContext>(ctx =>
            ctx.BindingContext.GetRequiredService<IHost>().Services.GetRequiredService<CollectionCommand>().Invoke());
        rootCommand.AddCommand(collectionCommand);
        var environmentCommand = new Command("environment", "Environment related commands");
        environmentCommand.Handler = CommandHandler.Create<InvocationContext>(ctx =>
            ctx.BindingContext.GetRequiredService<IHost>().Services.GetRequiredService<EnvironmentCommand>().Invoke());
        rootCommand.AddCommand(environmentCommand);
        var exitCodesCommand = new Command("exit-codes", "Show exit codes used by ixmenia");
        exitCodesCommand.Handler = CommandHandler.Create<InvocationContext>(ctx =>
            ctx.BindingContext.GetRequiredService<IHost>().Services.GetRequiredService<ExitCodesCommand>().Invoke());
        rootCommand.AddCommand(exitCodesCommand);
        var helpCommand = new Command("help", "Show help and usage information");
        helpCommand.Handler = CommandHandler.Create<InvocationContext>(ctx =>
            ctx.BindingContext.GetRequiredService<IHost>().Services.GetRequiredService<HelpCommand>().Invoke());
        rootCommand.AddCommand(helpCommand);
        var infoCommand = new Command("info", "Prints information about the app and the project");
        infoCommand.Handler = CommandHandler.Create<InvocationContext>(ctx =>
            ctx.BindingContext.GetRequiredService<IHost>().Services.GetRequiredService<InfoCommand>().Invoke());
        rootCommand.AddCommand(infoCommand);
        var operationCommand = new Command("operation", "Operation related commands");
        operationCommand.Handler = CommandHandler.Create<InvocationContext>(ctx =>
            ctx.BindingContext.GetRequiredService<IHost>().Services.GetRequiredService<OperationCommand>().Invoke());
        rootCommand.AddCommand(operationCommand);
        var projectCommand = new Command("project", "Project related commands");
        projectCommand.Handler = CommandHandler.Create<InvocationContext>(ctx =>
            ctx.BindingContext.GetRequiredService<IHost>().Services.GetRequiredService<ProjectCommand>().Invoke());
        rootCommand.AddCommand(projectCommand);
        var versionCommand = new Command("version", "Show version information");
        versionCommand.Handler = CommandHandler.Create<InvocationContext>(ctx =>
            ctx.BindingContext.GetRequiredService<IHost>().Services.GetRequiredService<VersionCommand>().Invoke());
        rootCommand.AddCommand(versionCommand);
        var collectionInvokeCommand = new Command("invoke", "Invokes (runs) a single collection or a set of collections");
        // An Option<bool> reads as false when the flag is left out and as true when it is given
        // without a value.
        var collectionInvokeCommanddisableScriptsOption = new Option<bool>("--disable-scripts",
            "Disable the scripts of all operations for this invocation");
        collectionInvokeCommand.AddOption(collectionInvokeCommanddisableScriptsOption);
        // When this option is left out, the parsed value is null, and that null is what reaches
        // TestReportJUnit.
        var collectionInvokeCommandtestReportJUnitOption = new Option<string>("--test-report-junit",
            "Enables the JUnit test reporter and writes the JUnit report to the specified file");
        collectionInvokeCommand.AddOption(collectionInvokeCommandtestReportJUnitOption);
        // Config options are generated from the same list that BelvaraConfigOptions(Command)
        // returns for "collection invoke", so both places stay in step only while they share
        // InvokeCollectionCommand.BelvaraConfigOptions().
        foreach (var belvaraConfigOption in InvokeCollectionCommand.BelvaraConfigOptions())
        {
            // Each IBelvaraConfigOption becomes a System.CommandLine option, added after the two
            // fixed options.
            collectionInvokeCommand.AddOption(CliOptionsReader.ToOption(belvaraConfigOption, console));
        }

        // OneOrMore makes the parser report an error when no collection path is given.
        var collectionInvokeCommandCollectionsArgument =
            new Argument<IEnumerable<string>>("Collections", "Paths of the collections to be invoked, these could be directories, .krcol files or globs (e.g. './my-service/**'). Some shells expand globs automatically, so you should enclose them in quotes. Collections are invoked in alphabetical order.")
            {
                Arity = ArgumentArity.OneOrMore
            };
        collectionInvokeCommand.AddArgument(collectionInvokeCommandCollectionsArgument);
        // The option and argument objects created above are captured by this closure because the
        // value lookups are keyed on those exact instances.
        collectionInvokeCommand.Handler = CommandHandler.Create<InvocationContext>(ctx =>
        {
            // This local is the resolved InvokeCollectionCommand service, not the Command object
            // of the same name declared outside the lambda.
            var collectionInvokeCommand = ctx.BindingContext.GetRequiredService<IHost>().Services
                .GetRequiredService<InvokeCollectionCommand>();
            collectionInvokeCommand.DisableScripts = ctx.ParseResult.GetValueForOption(collectionInvokeCommanddisableScriptsOption);
            collectionInvokeCommand.TestReportJUnit = ctx.ParseResult.GetValueForOption(collectionInvokeCommandtestReportJUnitOption);
            collectionInvokeCommand.Collections =
                ctx.ParseResult.GetValueForArgument(collectionInvokeCommandCollectionsArgument);

            // Every property is assigned before Invoke, so the service sees the parsed values when
            // it runs.
            return collectionInvokeCommand.Invoke();
        });
        // Attaching the command under collectionCommand gives it the full name 'collection
        // invoke', which is the key the lookup methods below switch on.
        collectionCommand.AddCommand(collectionInvokeCommand);

        var environmentGetactiveCommand = new Command("get-active", "Gets the active environment");
        environmentGetactiveCommand.Handler = CommandHandler.Create<InvocationContext>(ctx =>
            ctx.BindingContext.GetRequiredService<IHost>().Services.GetRequiredService<GetActiveEnvironmentCommand>()
                .Invoke());
        environmentCommand.AddCommand(environmentGetactiveCommand);
        var environmentListCommand = new Command("list", "Lists all environments");
        environmentListCommand.Handler = CommandHandler.Create<InvocationContext>(ctx =>
            ctx.BindingContext.GetRequiredService<IHost>().Services.GetRequiredService<ListEnvironmentsCommand>()
                .Invoke());
        environmentCommand.AddCommand(environmentListCommand);
        var environmentSetactiveCommand = new Command("set-active", "Sets an environment as the active environment");
        // ExactlyOne means the command takes one environment name; giving more or fewer is a parse
        // error.
        var environmentSetactiveCommandEnvironmentNameArgument =
            new Argument<string>("EnvironmentName", "The name of the environment to activate")
            {
                Arity = ArgumentArity.ExactlyOne
            };
        environmentSetactiveCommand.AddArgument(environmentSetactiveCommandEnvironmentNameArgument);
        environmentSetactiveCommand.Handler = CommandHandler.Create<InvocationContext>(ctx =>
        {
            var environmentSetactiveCommand = ctx.BindingContext.GetRequiredService<IHost>().Services
                .GetRequiredService<SetActiveEnvironmentCommand>();
            environmentSetactiveCommand.EnvironmentName =
                ctx.ParseResult.GetValueForArgument(environmentSetactiveCommandEnvironmentNameArgument);

            return environmentSetactiveCommand.Invoke();
        });
        environmentCommand.AddCommand(environmentSetactiveCommand);
        // Built the same way as 'collection invoke', with the same two fixed options, config
        // options from InvokeOperationCommand.BelvaraConfigOptions() and a path argument that
        // needs at least one value.
        var operationInvokeCommand = new Command("invoke", "Invokes a single operation or a set of operations");
        var operationInvokeCommanddisableScriptsOption = new Option<bool>("--disable-scripts",
            "Disable the scripts of all operations for this invocation");
        operationInvokeCommand.AddOption(operationInvokeCommanddisableScriptsOption);
        var operationInvokeCommandtestReportJUnitOption = new Option<string>("--test-report-junit",
            "Enables the JUnit test reporter and writes the JUnit report to the specified file");
        operationInvokeCommand.AddOption(operationInvokeCommandtestReportJUnitOption);
        foreach (var belvaraConfigOption in InvokeOperationCommand.BelvaraConfigOptions())
        {
            operationInvokeCommand.AddOption(CliOptionsReader.ToOption(belvaraConfigOption, console));
        }

        var operationInvokeCommandOperationsArgument = new Argument<IEnumerable<string>>("Operations",
            "Paths of the operations to be invoked, these could be directories, .krop files or globs (e.g. './my-service/**'). Some shells expand globs automatically, so you should enclose them in quotes. Operations are invoked in alphabetical order.")
        {
            Arity = ArgumentArity.OneOrMore
        };
        operationInvokeCommand.AddArgument(operationInvokeCommandOperationsArgument);
        operationInvokeCommand.Handler = CommandHandler.Create<InvocationContext>(ctx =>
        {
            // The local shadows the outer Command variable of the same name and holds a fresh
            // InvokeOperationCommand for this run.
            var operationInvokeCommand = ctx.BindingContext.GetRequiredService<IHost>().Services
                .GetRequiredService<InvokeOperationCommand>();
            operationInvokeCommand.DisableScripts =
                ctx.ParseResult.GetValueForOption(operationInvokeCommanddisableScriptsOption);
            operationInvokeCommand.TestReportJUnit =
                ctx.ParseResult.GetValueForOption(operationInvokeCommandtestReportJUnitOption);
            operationInvokeCommand.Operations =
                ctx.ParseResult.GetValueForArgument(operationInvokeCommandOperationsArgument);

            return operationInvokeCommand.Invoke();
        });
        operationCommand.AddCommand(operationInvokeCommand);
        var projectCreateCommand = new Command("create", "Creates a new project");
        // ExactlyOne makes the project path required, and only a single path is accepted.
        var projectCreateCommandProjectPathArgument =
            new Argument<string>("ProjectPath", "Path where the project should be created.")
            {
                Arity = ArgumentArity.ExactlyOne
            };
        projectCreateCommand.AddArgument(projectCreateCommandProjectPathArgument);
        projectCreateCommand.Handler = CommandHandler.Create<InvocationContext>(ctx =>
        {
            var projectCreateCommand = ctx.BindingContext.GetRequiredService<IHost>().Services
                .GetRequiredService<CreateProjectCommand>();
            projectCreateCommand.ProjectPath =
                ctx.ParseResult.GetValueForArgument(projectCreateCommandProjectPathArgument);

            return projectCreateCommand.Invoke();
        });
        // Under projectCommand the key becomes 'project create', which only Example matches;
        // ProjectRequirement falls through to None for it.
        projectCommand.AddCommand(projectCreateCommand);
    }

    /// <summary>
    /// Maps a command's full name to whether it needs a project. The five environment and invoke
    /// subcommands are Required and 'info' alone is Optional. Every other name, including 'project
    /// create', 'version' and the group commands, gets None.
    /// </summary>
    public static BelvaraProjectRequirement ProjectRequirement(this Command command)
    {
        return command.FullName(true) switch
        {
            "collection invoke" => BelvaraProjectRequirement.Required,
            "environment get-active" => BelvaraProjectRequirement.Required,
            "environment list" => BelvaraProjectRequirement.Required,
            "environment set-active" => BelvaraProjectRequirement.Required,
            "info" => BelvaraProjectRequirement.Optional,
            "operation invoke" => BelvaraProjectRequirement.Required,
            _ => BelvaraProjectRequirement.None
        };
    }

    /// <summary>
    /// Returns the same config option lists that AddBelvaraCommands used to add options to the two
    /// invoke commands. Any other command gets an empty array, so callers can enumerate the result
    /// without a null check.
    /// </summary>
    public static IReadOnlyCollection<IBelvaraConfigOption> BelvaraConfigOptions(this Command command)
    {
        return command.FullName(true) switch
        {
            "collection invoke" => InvokeCollectionCommand.BelvaraConfigOptions(),
            "operation invoke" => InvokeOperationCommand.BelvaraConfigOptions(),
            _ => Array.Empty<IBelvaraConfigOption>()
        };
    }

    /// <summary>
    /// True for the four group commands and 'help'. Subcommands, 'info', 'version' and 'exit-codes'
    /// give false.
    /// </summary>
    public static bool IsHelpCommand(this Command command) => command.FullName(true) is
        "collection" or
        "environment" or
        "help" or
        "operation" or
        "project";

    /// <summary>
    /// Returns one sample command line for each command that takes input; for example, 'environment
    /// set-active' yields a line that activates Production. Names without a case, such as
    /// 'version', get an empty string.
    /// </summary>
    public static string Example(this Command command)
    {
        return command.FullName(true) switch
        {
            "info" => "ixmenia info -p ./my-project.krproj",
            "collection invoke" => "collection invoke -p ./my-directory/my-project.krproj my-collection.krcol",
            "environment get-active" => "environment get-active -p ./my-project.krproj",
            "environment list" => "environment list -p /projects/my-project.krproj",
            "environment set-active" => "environment set-active -p /projects/my-project.krproj Production",
            "operation invoke" => "operation invoke -p ./my-directory/my-project.krproj 'gRPC/**'",
            "project create" => "project create my-project",
            _ => string.Empty
        };
    }
}
