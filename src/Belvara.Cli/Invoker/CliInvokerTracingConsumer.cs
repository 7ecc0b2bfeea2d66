/*
 * Prints a trace message to the verbose console. It writes a gray timestamp prefix, the event name
 * and an optional cyan duration on one line, then each detail as an indented gray "key: value"
 * line.
 */
using System.CommandLine;
using Belvara.Cli.Api;
using Belvara.Cli.Api.Invoker;
using Belvara.Cli.Api.Rendering;
using Belvara.Common.Extensions;
using Belvara.Data.Api.Models;

namespace Belvara.Cli.Invoker;

public class CliInvokerTracingConsumer(IVerboseConsole verboseConsole) : ICliInvokerMessageConsumer<TraceMessage>
{
	public void Consume(TraceMessage message)
	{
		var prefix = $"[{message.FormattedTimeStamp}] ";
		// These are spaces as long as the prefix, so detail lines start under the event name. For
		// example, a 12-character prefix gives 12 spaces.
		var prefixSpaces = string.Empty.PadLeft(prefix.Length);

		verboseConsole.Write(ConsoleColor.Gray, prefix);
		verboseConsole.Write(message.EventName);
		if (message.Duration != null)
		{
			verboseConsole.Write(ConsoleColor.Cyan, $" {message.Duration.Value.ToHumanReadableString()}");
		}
		verboseConsole.WriteLine();

		// Gray stays in effect for all detail lines and is undone when this scope ends at the end
		// of the method.
		using var _ = verboseConsole.WithColor(ConsoleColor.Gray);
		foreach (var (key, value) in message.Details)
		{
			verboseConsole.Write(prefixSpaces);
			verboseConsole.WriteLine($"{key}: {value}");
		}
	}
}
