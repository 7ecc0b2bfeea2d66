using Belvara.Common.Exceptions;
using Belvara.Grpc.Core.Resources;

namespace Belvara.Grpc.Core.Exceptions;

public class InvalidProtobufRequestException : BelvaraException
{
    public InvalidProtobufRequestException(Exception innerException)
        : base(innerException, "Invalid protobuf request", Strings.Exceptions_InvalidProtoRequest, innerException.Message)
    {
        Details = innerException.Message;
    }
}
