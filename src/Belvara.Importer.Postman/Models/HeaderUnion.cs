/*
 * A request's headers, either a list of Header objects or a single string, and each implicit
 * conversion sets only the matching field.
 */
#nullable enable

namespace Belvara.Importer.Postman.Models;

internal struct HeaderUnion
{
    public List<Header>? HeaderArray;
    public string? String;

    public static implicit operator HeaderUnion(List<Header> headerArray) => new() { HeaderArray = headerArray };
    public static implicit operator HeaderUnion(string @string) => new() { String = @string };
}
