/*
 * Registers the "project" command group, which only prints help for the command the parser
 * matched.
 */
using Belvara.Common;
using K = Belvara.CliGenerator.Abstractions;
using System.CommandLine;
using System.CommandLine.Invocation;

namespace Belvara.Cli.Commands.Projects;

[global::Belvara.CliGenerator.Abstractions.Command("project", "Project related commands")]
public class ProjectCommand : HelpBaseCommand
{
	public ProjectCommand(InvocationContext context)
		: base(context)
	{
	}
}
