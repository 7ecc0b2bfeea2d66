/*
 * Prints the name of the project's active environment, or a fixed message when there is none,
 * without changing any state.
 */
using System.CommandLine;
using Belvara.CliGenerator.Abstractions;
using Belvara.Core.Environments;

namespace Belvara.Cli.Commands.Environments;

[Command("environment get-active", "Gets the active environment", BelvaraProjectRequirement.Required, "environment get-active -p ./my-project.krproj")]
public class GetActiveEnvironmentCommand : ICommand
{
    private readonly EnvironmentService _environmentService;
    private readonly IConsole _console;

    public GetActiveEnvironmentCommand(EnvironmentService environmentService, IConsole console)
    {
        _environmentService = environmentService;
        _console = console;
    }

    public Task Invoke()
    {
        // The null-conditional sends a missing active environment and one with a null Name down
        // the same "no environment" branch.
        var activeEnvName = _environmentService.GetActiveEnvironment()?.Name;

        if (activeEnvName == null)
        {
            _console.WriteLine("No environment is currently active");
            return Task.CompletedTask;
        }

        _console.WriteLine(activeEnvName);

        return Task.CompletedTask;
    }
}
