/*
 * Exception carrying the CommandLine binding errors alongside their formatted message.
 */
using CommandLine;
using Belvara.Common.Exceptions;

namespace Belvara.Core.Curl;

public class CliParserException(IReadOnlyCollection<Error> error, string message) : BelvaraException(message, message)
{
    public IReadOnlyCollection<Error> Error { get; } = error;
}
