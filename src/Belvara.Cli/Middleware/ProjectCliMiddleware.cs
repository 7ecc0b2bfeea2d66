/*
 * Loads the project given by the global project path before the command runs, when the command
 * declares that it needs or can use a project. ProjectPath comes from GlobalCliOptions, so
 * GlobalCliOptionsMiddleware has to run first.
 */
using System;
using System.CommandLine.Invocation;
using System.Threading.Tasks;
using Belvara.CliGenerator.Abstractions;
using Belvara.Core.Exceptions;
using Belvara.Core.Projects;

namespace Belvara.Cli.Middleware;

public class ProjectCliMiddleware : ICliMiddleware
{
	private readonly ProjectService _projectService;
	private readonly GlobalCliOptions _options;

	public ProjectCliMiddleware(
		ProjectService projectService,
		GlobalCliOptions options)
	{
		_projectService = projectService;
		_options = options;
	}

	public async Task Invoke(InvocationContext ctx, Func<InvocationContext, Task> next)
	{
		var projectRequirement = BelvaraCommands.ProjectRequirement(ctx.ParseResult.CommandResult.Command);
		if (projectRequirement == BelvaraProjectRequirement.None || ctx.ParseResult.Errors.Count > 0)
		{
			await next(ctx);

			return;
		}

		try
		{
			// A missing project is tolerated only at the default "." path and only for commands
			// where a project is optional. Any other load failure propagates, and the command does
			// not run, including a missing project at an explicitly given path.
			await _projectService.LoadProject(_options.ProjectPath);
		}
		catch (ProjectNotFoundException) when (_options.ProjectPath == "." && projectRequirement == BelvaraProjectRequirement.Optional)
		{
			// This is fine. We can run the command without anything.
		}

		await next(ctx);
	}
}
