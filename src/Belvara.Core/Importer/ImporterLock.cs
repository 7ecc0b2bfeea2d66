/*
 * Shared wrapper around one FifoLock that importer runs acquire before importing. Acquiring is
 * internal to the assembly, while disposal is public and forwarded to the lock.
 */
using Belvara.Common;

namespace Belvara.Core.Importer;

public class ImporterLock : IAsyncDisposable, IDisposable
{
    private readonly FifoLock _importerLock = new();

    public ValueTask DisposeAsync()
    {
        return _importerLock.DisposeAsync();
    }

    public void Dispose()
    {
        _importerLock.Dispose();
    }

    internal Task<IDisposable> AcquireAsync()
    {
        return _importerLock.AcquireAsync();
    }
}
