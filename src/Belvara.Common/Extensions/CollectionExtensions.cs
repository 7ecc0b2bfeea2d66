/*
 * Small bulk helpers for queues, sets, dictionaries and async sequences.
 */
namespace Belvara.Common.Extensions;

public static class CollectionExtensions
{
    /// <summary>
    /// Lazy: items leave the queue only as they are enumerated. Stopping early leaves the rest, and
    /// items enqueued meanwhile are also yielded.
    /// </summary>
    public static IEnumerable<T> DequeueAll<T>(this Queue<T> queue)
    {
        while (queue.TryDequeue(out var item))
        {
            yield return item;
        }
    }

    public static void EnqueueAll<T>(this Queue<T> queue, IEnumerable<T> items)
    {
        foreach (var item in items)
        {
            queue.Enqueue(item);
        }
    }

    /// <summary>
    /// Duplicates are ignored as the set's own Add decides.
    /// </summary>
    public static void AddRange<T>(this ISet<T> set, IEnumerable<T> items)
    {
        foreach (var item in items)
        {
            set.Add(item);
        }
    }

    /// <summary>
    /// Existing keys are overwritten, and a later duplicate in items wins.
    /// </summary>
    public static void AddOrReplaceRange<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, IEnumerable<KeyValuePair<TKey, TValue>> items)
    {
        foreach (var (key, value) in items)
        {
            dictionary[key] = value;
        }
    }

    /// <summary>
    /// Buffers the whole async sequence before returning.
    /// </summary>
    public static async Task<List<T>> ToList<T>(this IAsyncEnumerable<T> source)
    {
        var list = new List<T>();
        await foreach (var item in source)
        {
            list.Add(item);
        }

        return list;
    }
}
