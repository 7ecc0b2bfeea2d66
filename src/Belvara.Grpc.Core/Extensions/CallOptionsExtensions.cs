using Grpc.Core;

namespace Belvara.Grpc.Core.Extensions;

public static class CallOptionsExtensions
{
    /// <summary>
    /// Deadlines are absolute UTC times; a call without one never expires.
    /// </summary>
    public static bool IsDeadlineExceeded(this CallOptions options) =>
        options.Deadline.HasValue && options.Deadline.Value <= DateTime.UtcNow;
}
