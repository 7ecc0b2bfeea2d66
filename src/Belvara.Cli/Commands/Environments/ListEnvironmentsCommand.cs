/*
 * Writes the name of each environment returned by the environment service, one per line, in the
 * order the service yields them.
 */
using System.CommandLine;
using Belvara.CliGenerator.Abstractions;
using Belvara.Core.Environments;

namespace Belvara.Cli.Commands.Environments;

[Command("environment list", "Lists all environments", BelvaraProjectRequirement.Required, "environment list -p /projects/my-project.krproj")]
public class ListEnvironmentsCommand : ICommand
{
    private readonly EnvironmentService _environmentService;
    private readonly IConsole _console;

    public ListEnvironmentsCommand(EnvironmentService environmentService, IConsole console)
    {
        _environmentService = environmentService;
        _console = console;
    }

    public Task Invoke()
    {
        var environments = _environmentService.GetEnvironments();
        // An empty result prints nothing, not even a message, and the command still completes
        // normally.
        foreach (var environment in environments)
        {
            _console.WriteLine(environment.Name);
        }

        return Task.CompletedTask;
    }
}
