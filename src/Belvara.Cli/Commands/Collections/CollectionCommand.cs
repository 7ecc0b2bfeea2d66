/*
 * Declares the "collection" command group, adding nothing beyond what HelpBaseCommand does with
 * the invocation context.
 */
using System.CommandLine.Invocation;
using Belvara.CliGenerator.Abstractions;

namespace Belvara.Cli.Commands.Collections;

[Command("collection", "Collection related commands")]
public class CollectionCommand : HelpBaseCommand
{
    public CollectionCommand(InvocationContext context) : base(context)
    { }
}
