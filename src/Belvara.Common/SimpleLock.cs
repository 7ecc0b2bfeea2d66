/*
 * Async-capable mutex on a one-slot semaphore; each handle releases the slot once when disposed.
 */
namespace Belvara.Common;

public class SimpleLock : IDisposable, IAsyncDisposable
{
    private readonly SemaphoreSlim _semaphore = new(1, 1);

    public async Task<IDisposable> AcquireAsync(CancellationToken cancellationToken = default)
    {
        // Cancellation throws without taking the slot, so no handle is returned.
        await _semaphore.WaitAsync(cancellationToken);
        return new DisposableWrapper(() => _semaphore.Release());
    }

    public IDisposable Acquire()
    {
        _semaphore.Wait();
        return new DisposableWrapper(() => _semaphore.Release());
    }

    public void Dispose() => _semaphore.Dispose();

    public ValueTask DisposeAsync()
    {
        Dispose();
        return ValueTask.CompletedTask;
    }
}
