/*
 * List kept ordered by a selected key, with ties kept in insertion order.
 */
namespace Belvara.Common;

public class SimpleSortedList<TKey, TValue>(Func<TValue, TKey> keySelector)
{
    private readonly List<TValue> _items = [];

    public int Count => _items.Count;

    public IEnumerable<TValue> Values => _items;

    public void Add(TValue value)
    {
        var key = keySelector(value);
        // Inserts after the last item with a key less than or equal to the new key. For example,
        // keys [1,3,3,5] plus a new 3 insert at index 3.
        var index = _items.FindLastIndex(x => Comparer<TKey>.Default.Compare(keySelector(x), key) <= 0);
        _items.Insert(index + 1, value);
    }
}
