using Belvara.Common.Exceptions;
using Belvara.Grpc.Core.Resources;

namespace Belvara.Grpc.Core.Exceptions;

public class GrpcTextImportUnsupportedFormat(string? format)
    : BelvaraException("Unsupported grpcurl format " + format, Strings.Exceptions_TextImportUnsupportedFormat, format ?? string.Empty);
