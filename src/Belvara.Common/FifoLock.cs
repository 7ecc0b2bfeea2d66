/*
 * Async mutex that grants ownership in arrival order; the holder releases it by disposing the
 * handle it received.
 */
namespace Belvara.Common;

public class FifoLock : IDisposable, IAsyncDisposable
{
    private readonly Queue<TaskCompletionSource<IDisposable>> _waiters = new();
    private bool _taken;

    public Task<IDisposable> AcquireAsync()
    {
        lock (_waiters)
        {
            if (!_taken)
            {
                _taken = true;
                // Each handle's Release runs once, because DisposableWrapper clears its action on
                // the first dispose.
                return Task.FromResult<IDisposable>(new DisposableWrapper(Release));
            }

            // Asynchronous continuations keep the waiter's code from running inside this lock on
            // the releasing thread.
            var waiter = new TaskCompletionSource<IDisposable>(TaskCreationOptions.RunContinuationsAsynchronously);
            _waiters.Enqueue(waiter);
            return waiter.Task;
        }
    }

    private void Release()
    {
        lock (_waiters)
        {
            if (_waiters.TryDequeue(out var next))
            {
                // Ownership passes straight to the next waiter without clearing _taken, so a
                // newcomer cannot jump the queue.
                next.SetResult(new DisposableWrapper(Release));
            }
            else
            {
                _taken = false;
            }
        }
    }

    public void Dispose()
    {
        lock (_waiters)
        {
            // Pending waiters are cancelled, so their awaits throw TaskCanceledException.
            while (_waiters.TryDequeue(out var waiter))
            {
                waiter.TrySetCanceled();
            }
        }
    }

    public ValueTask DisposeAsync()
    {
        Dispose();
        return ValueTask.CompletedTask;
    }
}
