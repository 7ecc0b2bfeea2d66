/*
 * Reports an unusable endpoint. A null endpoint shows as empty text in both the message and the
 * arguments.
 */
using Belvara.Common.Exceptions;
using Belvara.Rest.Core.Resources;

namespace Belvara.Rest.Core.Exceptions;

public class InvalidEndpointException : BelvaraException
{
    public InvalidEndpointException(string? endpoint)
        : base("Invalid endpoint " + endpoint, Strings.Exceptions_InvalidEndpoint, endpoint ?? string.Empty)
    {
    }
}
