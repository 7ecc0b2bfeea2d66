/*
 * Registers the "operation" command group, which only prints help for the command the parser
 * matched.
 */
using Belvara.Common;
using K = Belvara.CliGenerator.Abstractions;
using System.CommandLine;
using System.CommandLine.Invocation;

namespace Belvara.Cli.Commands.Operations;

[global::Belvara.CliGenerator.Abstractions.Command("operation", "Operation related commands")]
public class OperationCommand : HelpBaseCommand
{
	public OperationCommand(InvocationContext context)
		: base(context)
	{
	}
}
