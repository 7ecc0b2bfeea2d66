using Belvara.Common.Exceptions;
using Belvara.Grpc.Core.Resources;

namespace Belvara.Grpc.Core.Exceptions;

public class GrpcTextImportMalformedUrlException(string url)
    : BelvaraException("The URL " + url + " does not name a gRPC service and method", Strings.Exceptions_TextImportMalformedUrl, url);
