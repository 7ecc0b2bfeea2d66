/*
 * A source value held as a list of arbitrary items or as one string. IsNull reports that neither
 * is set.
 */
#nullable enable

namespace Belvara.Importer.Postman.Models;

internal struct Src
{
    public List<object>? AnythingArray;
    public string? String;

    public bool IsNull => AnythingArray == null && String == null;

    public static implicit operator Src(List<object> anythingArray) => new() { AnythingArray = anythingArray };
    public static implicit operator Src(string @string) => new() { String = @string };
}
