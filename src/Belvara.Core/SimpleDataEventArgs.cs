/*
 * Generic event arguments carrying one read-only value set at construction.
 */
namespace Belvara.Core;

public class SimpleDataEventArgs<T> : EventArgs
{
    public SimpleDataEventArgs(T data)
    {
        Data = data;
    }

    public T Data { get; }
}
