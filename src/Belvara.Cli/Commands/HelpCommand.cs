/*
 * Handles "help" by printing help for the whole CLI rather than for "help" itself.
 */
using Belvara.Common;
using K = Belvara.CliGenerator.Abstractions;
using System.CommandLine;
using System.CommandLine.Invocation;
using System.CommandLine.Help;
using Belvara.Cli.Extensions;

namespace Belvara.Cli.Commands;

[global::Belvara.CliGenerator.Abstractions.Command("help", "Show help and usage information")]
public class HelpCommand : HelpBaseCommand
{
	public HelpCommand(InvocationContext context)
		: base(context)
	{
	}

	/// <summary>
	/// Replaces the base class's matched command with the parser's root command.
	/// </summary>
	protected override Command Command => this.Context.Parser.Configuration.RootCommand;
}
