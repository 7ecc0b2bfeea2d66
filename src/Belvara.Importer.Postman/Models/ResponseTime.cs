/*
 * A response time given as a number or a string. IsNull is true only when neither field is set, as
 * for default.
 */
#nullable enable

namespace Belvara.Importer.Postman.Models;

internal struct ResponseTime
{
    public double? Double;
    public string? String;

    public bool IsNull => Double == null && String == null;

    public static implicit operator ResponseTime(double @double) => new() { Double = @double };
    public static implicit operator ResponseTime(string @string) => new() { String = @string };
}
