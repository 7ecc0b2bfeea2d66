using Belvara.Common.Exceptions;
using Belvara.Grpc.Core.Resources;

namespace Belvara.Grpc.Core.Exceptions;

public class InvalidBinaryMetadataValueException(string value)
    : BelvaraException("Binary metadata value " + value + " is not valid base64", Strings.Exceptions_InvalidBinaryMetadataValue, value);
