/*
 * A list with value equality: same elements in the same order.
 */
namespace Belvara.Common;

public class EquatableList<T> : List<T>, IEquatable<EquatableList<T>>
{
    public bool Equals(EquatableList<T>? other) => other is not null && this.SequenceEqual(other);

    public override bool Equals(object? obj) => Equals(obj as EquatableList<T>);

    public override int GetHashCode()
    {
        var hash = new HashCode();
        // Items are hashed in order, so equal lists hash equally. Mutating a list used as a key
        // changes its hash.
        foreach (var item in this)
        {
            hash.Add(item);
        }

        return hash.ToHashCode();
    }
}
