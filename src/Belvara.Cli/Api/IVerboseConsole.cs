using System.CommandLine;

namespace Belvara.Cli.Api;

/// <summary>
/// Writes only when the verbose option is set.
/// </summary>
public interface IVerboseConsole : IConsole
{
}
