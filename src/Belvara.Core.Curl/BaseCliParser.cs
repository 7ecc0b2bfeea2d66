/*
 * Turns one shell-style command string into an options object of type T. The string is split into
 * arguments and bound by a CommandLine Parser that each instance owns. Any errors are formatted as
 * sentences and thrown together in a CliParserException. Disposing the instance disposes that
 * parser.
 */
using CommandLine;
using CommandLine.Text;

namespace Belvara.Core.Curl;

public abstract class BaseCliParser<T> : IDisposable
{
    private readonly Parser CliParser = new((ParserSettings s) => ConfigureParserSettings(s));
    private readonly SentenceBuilder CliSentenceBuilder = SentenceBuilder.Create();

    public virtual T Parse(string command)
    {
        var args = ParseIntoArguments(command);
        var result = CliParser.ParseArguments<T>(args);

        if (result.Errors.Any())
        {
            var errors = result.Errors.ToList();
            var message = string.Join(Environment.NewLine, errors.Select(e => CliSentenceBuilder.FormatError(e)));
            throw new CliParserException(errors, message);
        }

        return result.Value;
    }

    protected virtual IEnumerable<string> ParseIntoArguments(string command) => BashArgsParser.ParseArguments(command);

    private static void ConfigureParserSettings(ParserSettings s)
    {
        // Options the target type does not declare are skipped instead of failing the parse.
        s.IgnoreUnknownArguments = true;
        s.AutoHelp = false;
        s.AutoVersion = false;
        s.GetoptMode = true;
        s.EnableDashDash = false;
    }

    public void Dispose() => CliParser.Dispose();
}
