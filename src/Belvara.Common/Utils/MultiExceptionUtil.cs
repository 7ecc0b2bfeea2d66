/*
 * Collects exceptions to throw together later: one is rethrown with its original stack trace,
 * several are thrown as an AggregateException, and none throws nothing.
 */
using System.Runtime.ExceptionServices;

namespace Belvara.Common.Utils;

public class MultiExceptionUtil
{
    private readonly List<Exception> _exceptions = [];

    public void AddException(Exception exception) => _exceptions.Add(exception);

    public void ThrowIfNeeded()
    {
        if (_exceptions.Count == 1)
        {
            ExceptionDispatchInfo.Throw(_exceptions[0]);
        }

        if (_exceptions.Count > 1)
        {
            throw new AggregateException(_exceptions);
        }
    }
}
