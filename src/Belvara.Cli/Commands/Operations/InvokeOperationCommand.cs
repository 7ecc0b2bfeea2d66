/*
 * Runs the operations picked by path, directory or glob by passing them to CliOperationInvoker.
 * When a JUnit file path is given, the reporter is enabled before any operation runs.
 */
using Belvara.Common;
using Abstractions = Belvara.CliGenerator.Abstractions;
using System.CommandLine;
using Belvara.Cli.Invoker;
using Belvara.Cli.Reporter.JUnit;
using Belvara.Data.Models;

namespace Belvara.Cli.Commands.Operations;

[global::Belvara.CliGenerator.Abstractions.Command("operation invoke", "Invokes a single operation or a set of operations", Abstractions.BelvaraProjectRequirement.Required, "operation invoke -p ./my-directory/my-project.krproj 'gRPC/**'")]
public class InvokeOperationCommand : global::Belvara.CliGenerator.Abstractions.ICommand
{
	readonly CliOperationInvoker _cliInvoker;
	readonly JUnitReporter _jUnitReporter;

	/// <summary>
	/// With no arguments this stays an empty list, not null.
	/// </summary>
	[global::Belvara.CliGenerator.Abstractions.Argument(Abstractions.ArgumentArity.ZeroOrMore, Description="Paths of the operations to be invoked, these could be directories, .krop files or globs (e.g. './my-service/**'). Some shells expand globs automatically, so you should enclose them in quotes. Operations are invoked in alphabetical order.")]
	public IEnumerable<string> Operations { get; set; } = [];

	[global::Belvara.CliGenerator.Abstractions.Option("disable-scripts", "Disable the scripts of all operations for this invocation")]
	public bool DisableScripts { get; set; }

	[global::Belvara.CliGenerator.Abstractions.Option("test-report-junit", "Enables the JUnit test reporter and writes the JUnit report to the specified file")]
	public string? TestReportJUnit { get; set; }

	public InvokeOperationCommand(CliOperationInvoker cliInvoker, JUnitReporter jUnitReporter)
	{
		this._cliInvoker = cliInvoker;
		this._jUnitReporter = jUnitReporter;
	}
	public Task Invoke()
	{
		// An empty string counts as absent, so passing an empty value leaves the JUnit reporter
		// off.
		if (!string.IsNullOrEmpty(this.TestReportJUnit))
		{
			this._jUnitReporter.Enable(this.TestReportJUnit);
		}
		// The arguments are copied to a list because the invoker takes a read-only collection. The
		// returned task carries the whole run's outcome.
		return this._cliInvoker.Run(this.Operations.ToList(), this.DisableScripts);
	}

	/// <summary>
	/// Lists the configuration options that apply to this command. Only the script timeout is
	/// included.
	/// </summary>
	public static IReadOnlyCollection<IBelvaraConfigOption> BelvaraConfigOptions()
	{
		return
		[
			BelvaraConfig.ScriptTimeoutOptions,
		];
	}
}
