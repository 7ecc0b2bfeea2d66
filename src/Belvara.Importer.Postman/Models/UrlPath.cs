/*
 * A URL path, either a list of PathElement segments or one string, and each conversion sets only
 * the matching field.
 */
#nullable enable

namespace Belvara.Importer.Postman.Models;

internal struct UrlPath
{
    public List<PathElement>? AnythingArray;
    public string? String;

    public static implicit operator UrlPath(List<PathElement> anythingArray) => new() { AnythingArray = anythingArray };
    public static implicit operator UrlPath(string @string) => new() { String = @string };
}
