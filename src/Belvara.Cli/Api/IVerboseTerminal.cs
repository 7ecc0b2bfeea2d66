/*
 * Verbose console that is also a terminal, so its output can be coloured.
 */
using System.CommandLine.Rendering;

namespace Belvara.Cli.Api;

public interface IVerboseTerminal : IVerboseConsole, ITerminal
{
}
