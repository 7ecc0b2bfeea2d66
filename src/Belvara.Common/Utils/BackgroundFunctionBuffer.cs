/*
 * Collects items and hands them in batches to the flush callback when the count reaches size, on a
 * timer tick, on an explicit flush or on disposal. The lock guards only the list, and the callback
 * runs outside it on whichever thread flushed.
 */
namespace Belvara.Common.Utils;

public class BackgroundFunctionBuffer<T>(int size, Action<IReadOnlyCollection<T>> flush) : IDisposable, IAsyncDisposable
{
    private readonly object _sync = new();
    private List<T> _items = [];
    private Timer? _timer;

    public void Add(T item)
    {
        if (AddAndCheckFull(item))
        {
            // This task is not awaited, so more items can arrive before the flush swaps the list,
            // and a batch may exceed size.
            _ = Task.Run(Flush);
        }
    }

    public async Task AddAsync(T item)
    {
        if (AddAndCheckFull(item))
        {
            await FlushAsync();
        }
    }

    public void Flush()
    {
        List<T> items;
        lock (_sync)
        {
            if (_items.Count == 0)
            {
                return;
            }

            // Swapping in a new list lets adds continue while the old batch is flushed, and an
            // empty buffer never reaches the callback.
            items = _items;
            _items = [];
        }

        flush(items);
    }

    public Task FlushAsync() => Task.Run(Flush);

    public void StartAutoFlush(TimeSpan interval)
    {
        _timer?.Dispose();
        _timer = new Timer(_ => Flush(), null, interval, interval);
    }

    public void Dispose()
    {
        _timer?.Dispose();
        Flush();
    }

    public async ValueTask DisposeAsync()
    {
        if (_timer != null)
        {
            await _timer.DisposeAsync();
        }

        await FlushAsync();
    }

    private bool AddAndCheckFull(T item)
    {
        lock (_sync)
        {
            _items.Add(item);
            return _items.Count >= size;
        }
    }
}
