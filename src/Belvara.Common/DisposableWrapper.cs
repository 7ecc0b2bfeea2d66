/*
 * Runs the given action on the first dispose only; later disposes do nothing.
 */
namespace Belvara.Common;

public class DisposableWrapper(Action onDispose) : IDisposable
{
    public static readonly IDisposable NoOp = NoOpDisposable.Instance;

    private Action? _onDispose = onDispose;

    public void Dispose() => Interlocked.Exchange(ref _onDispose, null)?.Invoke();
}
