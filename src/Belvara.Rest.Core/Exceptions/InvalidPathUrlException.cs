/*
 * Reports a joined request URL that does not parse, naming it in both message and arguments.
 */
using Belvara.Common.Exceptions;
using Belvara.Rest.Core.Resources;

namespace Belvara.Rest.Core.Exceptions;

public class InvalidPathUrlException : BelvaraException
{
    public InvalidPathUrlException(string url)
        : base("Invalid URL " + url, Strings.Exceptions_InvalidPathUrl, url)
    {
    }
}
