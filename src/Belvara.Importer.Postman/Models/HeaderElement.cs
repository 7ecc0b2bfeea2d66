/*
 * One header entry, either a Header object or a raw string, and each conversion fills just one
 * field.
 */
#nullable enable

namespace Belvara.Importer.Postman.Models;

internal struct HeaderElement
{
    public Header? Header;
    public string? String;

    public static implicit operator HeaderElement(Header header) => new() { Header = header };
    public static implicit operator HeaderElement(string @string) => new() { String = @string };
}
