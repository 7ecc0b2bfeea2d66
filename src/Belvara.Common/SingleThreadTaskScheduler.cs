using System.Collections.Concurrent;

namespace Belvara.Common;

/// <summary>
/// Runs work items one at a time, in order, on one dedicated thread; awaits inside them resume on
/// that thread too, so thread-bound state such as the event source activity id holds throughout.
/// </summary>
public class SingleThreadTaskScheduler : TaskScheduler, IDisposable
{
    private readonly object _sync = new();
    private readonly CancellationTokenSource _cts = new();
    private readonly BlockingCollection<Task> _tasks = new();
    private readonly Thread _thread;
    private Task _tail = Task.CompletedTask;

    public SingleThreadTaskScheduler()
    {
        _thread = new Thread(() =>
        {
            foreach (var task in _tasks.GetConsumingEnumerable())
            {
                TryExecuteTask(task);
            }
        }) { IsBackground = true };
        _thread.Start();
    }

    public Task Run(Func<Task> work)
    {
        lock (_sync)
        {
            var task = _tail.ContinueWith(_ => work(), _cts.Token, TaskContinuationOptions.None, this).Unwrap();
            _tail = task.ContinueWith(_ => { }, TaskScheduler.Default);
            return task;
        }
    }

    public void Dispose()
    {
        _cts.Cancel();
        lock (_sync)
        {
            _tasks.CompleteAdding();
        }
    }

    protected override void QueueTask(Task task)
    {
        lock (_sync)
        {
            if (!_tasks.IsAddingCompleted)
            {
                _tasks.Add(task);
                return;
            }
        }

        // Continuations that arrive after disposal still run, just no longer on the dedicated thread.
        ThreadPool.QueueUserWorkItem(_ => TryExecuteTask(task));
    }

    protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
    {
        return Thread.CurrentThread == _thread && TryExecuteTask(task);
    }

    protected override IEnumerable<Task> GetScheduledTasks() => _tasks.ToArray();
}
