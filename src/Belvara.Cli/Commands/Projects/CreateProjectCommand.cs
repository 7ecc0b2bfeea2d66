/*
 * Creates a project at the single path given and prints the new project's name and path. No
 * existing project is needed.
 */
using Belvara.Common;
using Abstractions = Belvara.CliGenerator.Abstractions;
using System.CommandLine;
using Belvara.Core.Projects;

namespace Belvara.Cli.Commands.Projects;

[global::Belvara.CliGenerator.Abstractions.Command("project create", "Creates a new project", Abstractions.BelvaraProjectRequirement.None, "project create my-project")]
public class CreateProjectCommand : global::Belvara.CliGenerator.Abstractions.ICommand
{
	readonly ProjectService _projectService;
	readonly IConsole _console;

	/// <summary>
	/// The empty default keeps the non-nullable property set until the argument is bound.
	/// </summary>
	[global::Belvara.CliGenerator.Abstractions.Argument(Abstractions.ArgumentArity.ExactlyOne, Description="Path where the project should be created.")]
	public string ProjectPath { get; set; } = string.Empty;

	public CreateProjectCommand(ProjectService projectService, IConsole console)
	{
		this._projectService = projectService;
		this._console = console;
	}
	public async Task Invoke()
	{
		// The message uses the name and path from the returned project rather than ProjectPath, so
		// it shows what the service actually created.
		var project = await this._projectService.CreateProject(this.ProjectPath);
		this._console.WriteLine(
			$"Project {project.Name} created at {project.Path}");
	}
}
