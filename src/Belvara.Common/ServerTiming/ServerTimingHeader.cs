/*
 * Parses a Server-Timing header into metrics of name, duration and description. Splitting respects
 * quoted strings, so commas and semicolons inside quoted values do not split. The result is lazy.
 */
using System.Globalization;

namespace Belvara.Common.ServerTiming;

public static class ServerTimingHeader
{
    public static IEnumerable<ServerTimingMetric> Parse(string header)
    {
        // For example, 'db;dur=53.2;desc="a,b", cache' gives (db, 53.2, "a,b") and (cache, null,
        // null).
        foreach (var entry in SplitUnquoted(header, ','))
        {
            var parts = SplitUnquoted(entry, ';').Select(x => x.Trim()).ToList();
            // Blank entries such as an empty header or ",," are skipped.
            if (parts.Count == 0 || parts[0].Length == 0)
            {
                continue;
            }

            double? duration = null;
            string? description = null;
            foreach (var param in parts.Skip(1))
            {
                var separatorIndex = param.IndexOf('=');
                // Parameters without "=" are ignored.
                if (separatorIndex < 0)
                {
                    continue;
                }

                var name = param[..separatorIndex].Trim();
                var value = Unquote(param[(separatorIndex + 1)..].Trim());
                // Only the first dur that parses is kept, so an unparsable dur leaves room for a
                // later one. The first desc is kept even when it is empty.
                if (name.Equals("dur", StringComparison.OrdinalIgnoreCase) && duration == null
                    && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var d))
                {
                    duration = d;
                }
                else if (name.Equals("desc", StringComparison.OrdinalIgnoreCase) && description == null)
                {
                    description = value;
                }
            }

            yield return new ServerTimingMetric(parts[0], duration, description);
        }
    }

    private static string Unquote(string value)
    {
        if (value.Length < 2 || value[0] != '"' || value[^1] != '"')
        {
            return value;
        }

        // Removes the surrounding quotes and unescapes \" and \\. Unquoted values come back as
        // they are.
        return value[1..^1].Replace("\\\"", "\"").Replace("\\\\", "\\");
    }

    private static IEnumerable<string> SplitUnquoted(string value, char separator)
    {
        var start = 0;
        var inQuotes = false;
        for (var i = 0; i < value.Length; i++)
        {
            // Inside quotes a backslash skips the next character, so an escaped quote does not end
            // the quoted section.
            if (value[i] == '\\' && inQuotes)
            {
                i++;
            }
            else if (value[i] == '"')
            {
                inQuotes = !inQuotes;
            }
            else if (value[i] == separator && !inQuotes)
            {
                yield return value[start..i];
                start = i + 1;
            }
        }

        // The final segment is always yielded, so an input without separators is returned whole.
        yield return value[start..];
    }
}
