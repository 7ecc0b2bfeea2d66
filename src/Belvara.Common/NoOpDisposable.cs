/*
 * Disposable whose Dispose does nothing; one shared instance suffices.
 */
namespace Belvara.Common;

public class NoOpDisposable : IDisposable
{
    public static readonly NoOpDisposable Instance = new();

    public void Dispose()
    {
    }
}
