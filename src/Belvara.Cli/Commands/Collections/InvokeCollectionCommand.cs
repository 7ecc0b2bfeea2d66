/*
 * Runs one or more collections from the command line by turning the parsed arguments into calls on
 * two injected services. When a JUnit report path is given, the reporter is enabled first. The
 * collection paths and the script switch then go to the collection invoker. BelvaraConfigOptions
 * lists the script timeout option that this command exposes.
 */
using Belvara.Cli.Invoker;
using Belvara.Cli.Reporter.JUnit;
using Belvara.CliGenerator.Abstractions;
using Belvara.Data.Models;

namespace Belvara.Cli.Commands.Collections;

[Command("collection invoke", "Invokes (runs) a single collection or a set of collections", BelvaraProjectRequirement.Required, "collection invoke -p ./my-directory/my-project.krproj my-collection.krcol")]
public class InvokeCollectionCommand : ICommand
{
    private readonly CliCollectionInvoker _cliInvoker;
    private readonly JUnitReporter _jUnitReporter;

    public InvokeCollectionCommand(CliCollectionInvoker cliInvoker, JUnitReporter jUnitReporter)
    {
        _cliInvoker = cliInvoker;
        _jUnitReporter = jUnitReporter;
    }

    [Argument(ArgumentArity.OneOrMore, Description = "Paths of the collections to be invoked, these could be directories, .krcol files or globs (e.g. './my-service/**'). Some shells expand globs automatically, so you should enclose them in quotes. Collections are invoked in alphabetical order.")]
    public IEnumerable<string> Collections { get; set; } = Array.Empty<string>();

    [Option("disable-scripts", "Disable the scripts of all operations for this invocation")]
    public bool DisableScripts { get; set; }

    [Option("test-report-junit", "Enables the JUnit test reporter and writes the JUnit report to the specified file")]
    public string? TestReportJUnit { get; set; }

    public Task Invoke()
    {
        // A null or empty path skips Enable, so the reporter is switched on only when a target
        // file was supplied.
        if (!string.IsNullOrEmpty(TestReportJUnit))
        {
            _jUnitReporter.Enable(TestReportJUnit);
        }

        // ToList turns the argument sequence into a list before the invoker gets it, and the
        // invoker's task is returned unawaited.
        return _cliInvoker.Run(Collections.ToList(), DisableScripts);
    }

    public static IReadOnlyCollection<IBelvaraConfigOption> BelvaraConfigOptions()
    {
        return new IBelvaraConfigOption[] {
            BelvaraConfig.ScriptTimeoutOptions
        };
    }
}
