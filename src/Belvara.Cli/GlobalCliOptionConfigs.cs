/*
 * Declares the project and verbose options. It builds System.CommandLine options for them and for
 * every BelvaraConfig CLI option, and adds all of them to the root command as global options.
 */
using System.CommandLine;
using Belvara.Cli.Api.Rendering;
using Belvara.Core;
using Belvara.Data.Models;

namespace Belvara.Cli;

public class GlobalCliOptionConfigs
{
    public static readonly IBelvaraConfigOption<string> Project = new BelvaraConfigOption<string>(
        nameof(Project),
        ".",
        "The Belvara project to work on",
        ["-p"],
        true);

    public static readonly IBelvaraConfigOption<bool> Verbose = new BelvaraConfigOption<bool>(
        nameof(Verbose),
        false,
        "Show verbose output",
        ["-v"],
        true);

    /// <summary>
    /// Each Prepend puts its item in front, so the order is Verbose, then Project, then
    /// BelvaraConfig.CliOptions. The constructor builds AllOptions in the same order.
    /// </summary>
    public static readonly IReadOnlyList<IBelvaraConfigOption> All = BelvaraConfig.CliOptions
        .Prepend<IBelvaraConfigOption>(Project)
        .Prepend<IBelvaraConfigOption>(Verbose)
        .ToList();

    public GlobalCliOptionConfigs(IConsole console)
    {
        ProjectOption = Project.ToOption(console);
        VerboseOption = Verbose.ToOption(console);
        AllOptions = BelvaraConfig.CliOptions
            .Select(x => x.ToOption(console))
            .Prepend(ProjectOption)
            .Prepend(VerboseOption)
            .ToList();
    }

    public Option<string> ProjectOption { get; }
    public Option<bool> VerboseOption { get; }
    private IReadOnlyList<Option> AllOptions { get; }

    /// <summary>
    /// Global options are accepted by the root command and by every subcommand.
    /// </summary>
    public void AddGlobalOptions(RootCommand cmd)
    {
        foreach (var option in AllOptions)
        {
            cmd.AddGlobalOption(option);
        }
    }
}
