/*
 * Writes help text to the invocation's console, for the given command or, when none is passed, for
 * the command the parser matched.
 */
using System.CommandLine;
using System.CommandLine.Help;
using System.CommandLine.Invocation;
using System.CommandLine.IO;

namespace Belvara.Cli.Extensions;

public static class InvocationContextExtensions
{
	public static void ShowHelp(this InvocationContext ctx, Command? command = null)
	{
		// The writer wraps ctx.Console.Out and is disposed when the method returns, after
		// HelpBuilder has written.
		using var output = StandardStreamWriter.CreateTextWriter(ctx.Console.Out);

		var helpContext = new HelpContext(ctx.HelpBuilder, command ?? ctx.ParseResult.CommandResult.Command, output, ctx.ParseResult);

		ctx.HelpBuilder.Write(helpContext);
	}
}
