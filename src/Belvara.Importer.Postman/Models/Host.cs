/*
 * A URL host, either one string or a list of string parts, and each implicit conversion fills only
 * its own field.
 */
#nullable enable

namespace Belvara.Importer.Postman.Models;

internal struct Host
{
    public string? String;
    public List<string>? StringArray;

    public static implicit operator Host(string @string) => new() { String = @string };
    public static implicit operator Host(List<string> stringArray) => new() { StringArray = stringArray };
}
