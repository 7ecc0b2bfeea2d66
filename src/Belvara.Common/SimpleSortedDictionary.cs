/*
 * Keeps values keyed by a selector, in the key's default sort order.
 */
namespace Belvara.Common;

public class SimpleSortedDictionary<TKey, TValue>(Func<TValue, TKey> keySelector)
    where TKey : notnull
{
    private readonly SortedDictionary<TKey, TValue> _items = new();

    public int Count => _items.Count;

    public IEnumerable<TValue> Values => _items.Values;

    /// <summary>
    /// A value whose key already exists replaces the old value instead of throwing.
    /// </summary>
    public void Add(TValue value) => _items[keySelector(value)] = value;

    public TValue? GetValueOrDefault(TKey key) => _items.GetValueOrDefault(key);
}
