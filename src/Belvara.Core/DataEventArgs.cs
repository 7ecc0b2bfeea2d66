/*
 * Extends SimpleDataEventArgs with a read-only External flag set at construction.
 */
namespace Belvara.Core;

public class DataEventArgs<T> : SimpleDataEventArgs<T>
{
    public DataEventArgs(T data, bool external) : base(data)
    {
        External = external;
    }

    public bool External { get; }
}
