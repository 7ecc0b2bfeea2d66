using Belvara.Common.Exceptions;
using Belvara.Grpc.Core.Resources;

namespace Belvara.Grpc.Core.Exceptions;

public class GrpcMethodNotFoundException(string methodFqn)
    : BelvaraException("gRPC method " + methodFqn + " not found", Strings.Exceptions_GrpcMethodNotFound, methodFqn);
