/*
 * Prints every ExitCodes member as a key-value table of its numeric value and name, without
 * reading any project, and finishes synchronously.
 */
using Belvara.Common;
using K = Belvara.CliGenerator.Abstractions;
using System.CommandLine;
using Belvara.Cli.Api.Rendering;

namespace Belvara.Cli.Commands;

[global::Belvara.CliGenerator.Abstractions.Command("exit-codes", "Show exit codes used by ixmenia")]
public class ExitCodesCommand : global::Belvara.CliGenerator.Abstractions.ICommand
{
	readonly IConsole _console;
	public ExitCodesCommand(IConsole console)
	{
		this._console = console;
	}
	public Task Invoke()
	{
		// Each member becomes a pair of its int value and its name, so a member with value 2 gives
		// the row (2, name).
		var exitCodes = Enum.GetValues<ExitCodes>()
			.Select(exitCode => ((int)exitCode, exitCode.ToString()))
			.ToList();

		this._console.AppendKeyValueTable(exitCodes);

		return Task.CompletedTask;
	}
}
