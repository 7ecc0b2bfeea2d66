/*
 * A response entry that may hold any JSON shape: an array, a boolean, a floating or integer
 * number, an object or a string. Each shape has its own field, set by the matching implicit
 * conversion.
 */
#nullable enable

namespace Belvara.Importer.Postman.Models;

internal struct Response
{
    public List<object>? AnythingArray;
    public bool? Bool;
    public double? Double;
    public long? Integer;
    public ResponseClass? ResponseClass;
    public string? String;

    /// <summary>
    /// Checks all six fields, so a default instance counts as null while a value such as false or 0
    /// does not.
    /// </summary>
    public bool IsNull => AnythingArray == null && Bool == null && ResponseClass == null && Double == null && Integer == null && String == null;

    public static implicit operator Response(List<object> anythingArray) => new() { AnythingArray = anythingArray };
    public static implicit operator Response(bool @bool) => new() { Bool = @bool };
    public static implicit operator Response(double @double) => new() { Double = @double };
    public static implicit operator Response(long integer) => new() { Integer = integer };
    public static implicit operator Response(ResponseClass responseClass) => new() { ResponseClass = responseClass };
    public static implicit operator Response(string @string) => new() { String = @string };
}
