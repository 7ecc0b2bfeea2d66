using Belvara.Common.Exceptions;
using Belvara.Grpc.Core.Resources;

namespace Belvara.Grpc.Core.Exceptions;

public class InvalidEndpointException(string? endpoint)
    : BelvaraException("Invalid gRPC endpoint " + endpoint, Strings.Exceptions_InvalidEndpoint, endpoint ?? string.Empty);
