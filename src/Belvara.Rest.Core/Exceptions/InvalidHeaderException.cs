/*
 * Reports a header that could not be added, naming its key in both message and arguments.
 */
using Belvara.Common.Exceptions;
using Belvara.Rest.Core.Resources;

namespace Belvara.Rest.Core.Exceptions;

public class InvalidHeaderException : BelvaraException
{
    public InvalidHeaderException(string header)
        : base("Invalid header " + header, Strings.Exceptions_InvalidHeader, header)
    {
    }
}
