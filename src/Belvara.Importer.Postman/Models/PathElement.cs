/*
 * One URL path segment, either a PathClass object or a plain string, and each conversion sets just
 * that field.
 */
#nullable enable

namespace Belvara.Importer.Postman.Models;

internal struct PathElement
{
    public PathClass? PathClass;
    public string? String;

    public static implicit operator PathElement(PathClass pathClass) => new() { PathClass = pathClass };
    public static implicit operator PathElement(string @string) => new() { String = @string };
}
