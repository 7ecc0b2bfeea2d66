using Belvara.Common.Exceptions;
using Belvara.Grpc.Core.Resources;

namespace Belvara.Grpc.Core.Exceptions;

/// <summary>
/// System credentials need HTTP/1.1, which plain gRPC cannot use; only the gRPC-Web modes can.
/// </summary>
public class SystemCredentialsNotSupportedException()
    : BelvaraException("System credentials are only supported in gRPC-Web mode", Strings.Exceptions_SystemCredentialsNotSupported);
