/*
 * Base for commands whose only job is printing help. Invoke writes help for the Command property
 * and finishes synchronously.
 */
using Belvara.Common;
using K = Belvara.CliGenerator.Abstractions;
using System.CommandLine;
using System.CommandLine.Invocation;
using System.CommandLine.Help;
using Belvara.Cli.Extensions;

namespace Belvara.Cli.Commands;

public abstract class HelpBaseCommand : global::Belvara.CliGenerator.Abstractions.ICommand
{
	protected InvocationContext Context { get; }
	protected HelpBaseCommand(InvocationContext context)
	{
		this.Context = context;
	}

	/// <summary>
	/// By default this is the command the parser matched. Subclasses override it to show help for a
	/// different command.
	/// </summary>
	protected virtual Command Command => this.Context.ParseResult.CommandResult.Command;

	public Task Invoke()
	{
		this.Context.ShowHelp(this.Command);

		return Task.CompletedTask;
	}
}
