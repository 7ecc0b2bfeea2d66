/*
 * A request URL, either a raw string or a structured UrlClass, and each conversion sets only that
 * field.
 */
#nullable enable

namespace Belvara.Importer.Postman.Models;

internal struct Url
{
    public string? String;
    public UrlClass? UrlClass;

    public static implicit operator Url(string @string) => new() { String = @string };
    public static implicit operator Url(UrlClass urlClass) => new() { UrlClass = urlClass };
}
