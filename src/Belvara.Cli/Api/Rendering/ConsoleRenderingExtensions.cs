/*
 * Writes lines, error lines, coloured text and aligned key/value tables to a System.CommandLine
 * console.
 */
using System.CommandLine;
using System.CommandLine.IO;
using System.CommandLine.Rendering;
using Belvara.Common;

namespace Belvara.Cli.Api.Rendering;

public static class ConsoleRenderingExtensions
{
    public static void WriteLine(this IConsole console) => console.Out.WriteLine();

    public static void WriteErrorLine(this IConsole console, string value) => console.Error.WriteLine(value);

    public static void Write(this IConsole console, ConsoleColor color, string value)
    {
        // The using restores the previous colour as soon as the value is written, even if writing
        // throws.
        using var _ = console.WithColor(color);
        console.Write(value);
    }

    /// <summary>
    /// Colours only a terminal; the previous colour comes back on dispose.
    /// </summary>
    public static IDisposable WithColor(this IConsole console, ConsoleColor color)
    {
        // A console that is not a terminal gets the shared no-op handle, and its text is written
        // without colour.
        if (console is not ITerminal terminal)
        {
            return DisposableWrapper.NoOp;
        }

        var previous = terminal.ForegroundColor;
        terminal.ForegroundColor = color;
        return new DisposableWrapper(() => terminal.ForegroundColor = previous);
    }

    /// <summary>
    /// Two columns padded with spaces, readable also when the output is redirected.
    /// </summary>
    public static void AppendKeyValueTable<TKey, TValue>(this IConsole console, IEnumerable<(TKey Key, TValue Value)> entries)
    {
        // Null keys and values print as empty strings, and the rows are buffered so the key width
        // can be measured first.
        var rows = entries.Select(e => (Key: e.Key?.ToString() ?? string.Empty, Value: e.Value?.ToString() ?? string.Empty)).ToList();
        // The width is the longest key. For example, keys "id" and "name" pad to 4 and print as
        // "id    1" and "name  x", with two spaces between the columns. Empty input prints
        // nothing.
        var width = rows.Count == 0 ? 0 : rows.Max(r => r.Key.Length);
        foreach (var (key, value) in rows)
        {
            console.WriteLine($"{key.PadRight(width)}  {value}");
        }
    }
}
