/*
 * Builds a command's full name by collecting its parent commands and joining all names with
 * spaces, root first.
 */
using System.CommandLine;
using Belvara.Common.Extensions;

namespace Belvara.Cli.Extensions;

public static class CommandExtensions
{
	public static string FullName(this Command command, bool ignoreRootCommand = true)
	{
		// Reversing puts the topmost parent first. For example, root > "operation" > "invoke"
		// gives "operation invoke" with the root skipped, or the root's name followed by both when
		// it is kept.
		var commands = command.GetAllParents().Reverse().Append(command);
		if (ignoreRootCommand)
		{
			commands = commands.Skip(1);
		}

		return string.Join(' ', commands.Select(x => x.Name));
	}

	private static IEnumerable<Command> GetAllParents(this Command command)
	{
		var q = new Queue<Command>();
		// Only parents that are Command instances are followed.
		q.EnqueueAll(command.Parents.OfType<Command>());
		foreach (var parentCommand in q.DequeueAll())
		{
			yield return parentCommand;
			q.EnqueueAll(parentCommand.Parents.OfType<Command>());
		}
	}
}
