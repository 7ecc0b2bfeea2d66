/*
 * A request as a RequestClass object or a plain string, and each conversion fills one field.
 */
#nullable enable

namespace Belvara.Importer.Postman.Models;

internal struct RequestUnion
{
    public RequestClass? RequestClass;
    public string? String;

    public static implicit operator RequestUnion(RequestClass requestClass) => new() { RequestClass = requestClass };
    public static implicit operator RequestUnion(string @string) => new() { String = @string };
}
