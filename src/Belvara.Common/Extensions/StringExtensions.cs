/*
 * Placed in System so the helper is visible without an extra using.
 */
namespace System;

public static class StringExtensions
{
    /// <summary>
    /// For example, "api" with "/" gives "api/", and "api/" stays unchanged.
    /// </summary>
    public static string EnsureEndsWith(this string value, string suffix, StringComparison comparison)
        => value.EndsWith(suffix, comparison) ? value : value + suffix;
}
