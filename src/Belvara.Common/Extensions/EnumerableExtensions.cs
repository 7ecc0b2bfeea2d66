/*
 * Placed in System.Linq so the helper appears wherever LINQ is imported.
 */
namespace System.Linq;

public static class EnumerableExtensions
{
    /// <summary>
    /// Drops null items lazily and narrows the element type to non-nullable.
    /// </summary>
    public static IEnumerable<T> WhereNotNull<T>(this IEnumerable<T?> source)
        where T : class
    {
        foreach (var item in source)
        {
            if (item != null)
            {
                yield return item;
            }
        }
    }
}
