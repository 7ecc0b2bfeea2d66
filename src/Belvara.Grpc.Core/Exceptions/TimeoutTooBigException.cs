using Belvara.Common.Exceptions;
using Belvara.Grpc.Core.Resources;

namespace Belvara.Grpc.Core.Exceptions;

public class TimeoutTooBigException(string timeout)
    : BelvaraException("The timeout " + timeout + " is too big", Strings.Exceptions_TimeoutTooBig, timeout);
