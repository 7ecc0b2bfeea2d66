/*
 * Headers given as a list of HeaderElement entries or as one string.
 */
#nullable enable

namespace Belvara.Importer.Postman.Models;

internal struct Headers
{
    public List<HeaderElement>? AnythingArray;
    public string? String;

    /// <summary>
    /// True only when neither form is set, as for a default instance.
    /// </summary>
    public bool IsNull => AnythingArray == null && String == null;

    public static implicit operator Headers(List<HeaderElement> anythingArray) => new() { AnythingArray = anythingArray };
    public static implicit operator Headers(string @string) => new() { String = @string };
}
