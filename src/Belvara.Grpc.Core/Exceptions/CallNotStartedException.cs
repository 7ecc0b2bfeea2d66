namespace Belvara.Grpc.Core.Exceptions;

/// <summary>
/// A programming error rather than a user error: call members were used before the call was
/// started.
/// </summary>
public class CallNotStartedException() : InvalidOperationException("The gRPC call has not been started");
