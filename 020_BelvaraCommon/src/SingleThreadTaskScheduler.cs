namespace Belvara.Common;

public class SingleThreadTaskScheduler : IDisposable
{
    private readonly object _sync = new();
    private readonly CancellationTokenSource _cts = new();
    private Task _tail = Task.CompletedTask;

    public Task Run(Func<Task> work)
    {
        lock (_sync)
        {
            var task = _tail.ContinueWith(_ => work(), _cts.Token, TaskContinuationOptions.None, TaskScheduler.Default).Unwrap();
            _tail = task.ContinueWith(_ => { }, TaskScheduler.Default);
            return task;
        }
    }

    public void Dispose()
    {
        _cts.Cancel();
    }
}
