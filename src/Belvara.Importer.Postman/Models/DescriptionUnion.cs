/*
 * Holds a description as either plain text or a Description object, and each implicit conversion
 * sets one field and leaves the other null.
 */
#nullable enable

namespace Belvara.Importer.Postman.Models;

internal struct DescriptionUnion
{
    public Description? Description;
    public string? String;

    public bool IsNull => Description == null && String == null;

    public static implicit operator DescriptionUnion(Description description) => new() { Description = description };
    public static implicit operator DescriptionUnion(string @string) => new() { String = @string };
}
