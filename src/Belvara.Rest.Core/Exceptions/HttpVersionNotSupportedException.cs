/*
 * Reports an unsupported HTTP version. The version string goes into both the message and the
 * resource text's arguments.
 */
using Belvara.Common.Exceptions;
using Belvara.Rest.Core.Resources;

namespace Belvara.Rest.Core.Exceptions;

public class HttpVersionNotSupportedException : BelvaraException
{
    public HttpVersionNotSupportedException(string version)
        : base("HTTP version " + version + " is not supported", Strings.Exceptions_HttpVersionNotSupported, version)
    {
    }
}
