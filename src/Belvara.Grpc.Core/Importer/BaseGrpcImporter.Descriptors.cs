using Google.Protobuf.Reflection;

namespace Belvara.Grpc.Core.Importer;

public abstract partial class BaseGrpcImporter<TOptions>
{
    /// <summary>
    /// Fetches the descriptors of the rendered options; dependency order is fixed by the caller.
    /// </summary>
    protected abstract Task<FileDescriptorSet> ImportFileDescriptors(TOptions options);
}
