/*
 * Makes the named environment the active one through the environment service, then prints a
 * confirmation. The ArgumentArity alias makes the Argument attribute use the generator's enum
 * instead of the System.CommandLine type with the same name.
 */
using System.CommandLine;
using Belvara.CliGenerator.Abstractions;
using Belvara.Core.Environments;
using ArgumentArity = Belvara.CliGenerator.Abstractions.ArgumentArity;

namespace Belvara.Cli.Commands.Environments;

[Command("environment set-active", "Sets an environment as the active environment", BelvaraProjectRequirement.Required, "environment set-active -p /projects/my-project.krproj Production")]
public class SetActiveEnvironmentCommand : ICommand
{
    private readonly EnvironmentService _environmentService;
    private readonly IConsole _console;

    public SetActiveEnvironmentCommand(EnvironmentService environmentService, IConsole console)
    {
        _environmentService = environmentService;
        _console = console;
    }

    [Argument(ArgumentArity.ExactlyOne, Description = "The name of the environment to activate")]
    public string EnvironmentName { get; set; } = null!;

    public async Task Invoke()
    {
        // The confirmation is printed only after SetActiveEnvironment completes, and if that call
        // throws, the exception propagates and nothing is printed.
        await _environmentService.SetActiveEnvironment(EnvironmentName);
        _console.WriteLine("Active environment updated");
    }
}
