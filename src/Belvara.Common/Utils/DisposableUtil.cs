/*
 * Disposes any value and prefers DisposeAsync when both interfaces are implemented; a null or
 * non-disposable value yields a completed task.
 */
namespace Belvara.Common.Utils;

public static class DisposableUtil
{
    public static ValueTask DisposeAsNeeded(this object? value)
    {
        switch (value)
        {
            case IAsyncDisposable asyncDisposable:
                return asyncDisposable.DisposeAsync();
            case IDisposable disposable:
                disposable.Dispose();
                break;
        }

        return ValueTask.CompletedTask;
    }
}
