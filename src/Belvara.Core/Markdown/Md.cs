/*
 * Wraps text in Markdown bold, italic or inline-code delimiters; the text itself is not escaped,
 * so delimiters inside it pass through unchanged.
 */
using System.Runtime.CompilerServices;

namespace Belvara.Core.Markdown;

internal static class Md
{
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static string Bold(string str) => $"**{str}**";

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static string Italic(string str) => $"_{str}_";

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static string Code(string str) => $"`{str}`";
}
