using Belvara.Common.Exceptions;
using Belvara.Grpc.Core.Resources;

namespace Belvara.Grpc.Core.Exceptions;

public class InvalidJsonRequestException : BelvaraException
{
    public InvalidJsonRequestException(Exception innerException)
        : base(innerException, "Invalid JSON request", Strings.Exceptions_InvalidJsonRequest, innerException.Message)
    {
        Details = innerException.Message;
    }
}
