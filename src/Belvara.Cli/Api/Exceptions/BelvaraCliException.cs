using Belvara.Common;
using Belvara.Common.Exceptions;

namespace Belvara.Cli.Api.Exceptions;

public class BelvaraCliException : BelvaraException
{
    public BelvaraCliException(string message, ExitCodes exitCode, bool showCliHelp = false)
        : base(message, message)
    {
        CliExitCode = exitCode;
        ShowCliHelp = showCliHelp;
    }

    /// <summary>
    /// One exception is returned as it is; several become one with their messages joined and the
    /// first one's exit code.
    /// </summary>
    public static BelvaraCliException Merge(IEnumerable<BelvaraCliException> exceptions)
    {
        var list = exceptions.ToList();
        if (list.Count == 1)
        {
            return list[0];
        }

        return new BelvaraCliException(
            string.Join(Environment.NewLine, list.Select(x => x.LocalizedMessage)),
            list[0].CliExitCode,
            list.Any(x => x.ShowCliHelp));
    }
}
