using Belvara.Common.Exceptions;
using Belvara.Grpc.Core.Resources;

namespace Belvara.Grpc.Core.Exceptions;

public class GrpcServerReflectionImporterException : BelvaraException
{
    public GrpcServerReflectionImporterException(Exception innerException)
        : base(innerException, "gRPC server reflection import failed", Strings.Exceptions_GrpcServerReflectionImportFailed, innerException.Message)
    {
        Details = innerException.Message;
    }

    /// <summary>
    /// The message is already a localized text.
    /// </summary>
    public GrpcServerReflectionImporterException(string message)
        : base(message, Strings.Exceptions_GrpcServerReflectionImportFailed, message)
    {
    }

    public GrpcServerReflectionImporterException(string message, string details)
        : this(message)
    {
        Details = details;
    }
}
