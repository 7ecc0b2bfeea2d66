/*
 * Registers the "environment" command group, which only prints help for the command the parser
 * matched, using the shared base class.
 */
using Belvara.Common;
using K = Belvara.CliGenerator.Abstractions;
using System.CommandLine;
using System.CommandLine.Invocation;

namespace Belvara.Cli.Commands.Environments;

[global::Belvara.CliGenerator.Abstractions.Command("environment", "Environment related commands")]
public class EnvironmentCommand : HelpBaseCommand
{
	public EnvironmentCommand(InvocationContext context)
		: base(context)
	{
	}
}
