/*
 * Parses durations such as "1h30m" or "1.5" into a TimeSpan by adding up each number-and-unit
 * part; a part without a unit counts as seconds.
 */
using System.Globalization;
using System.Text.RegularExpressions;

namespace Belvara.Common.Utils;

public static partial class TimeSpanUtil
{
    public static TimeSpan ParseHumanReadableDuration(string text)
    {
        var matches = DurationPartRegex().Matches(text.Trim());
        // The matches must cover the whole trimmed text, so stray characters such as the space in
        // "1h 30m" make it throw.
        if (matches.Count == 0 || matches.Sum(m => m.Length) != text.Trim().Length)
        {
            throw new FormatException($"Invalid duration: {text}");
        }

        var result = TimeSpan.Zero;
        foreach (Match match in matches)
        {
            var value = double.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
            result += match.Groups[2].Value switch
            {
                "ms" => TimeSpan.FromMilliseconds(value),
                "m" => TimeSpan.FromMinutes(value),
                "h" => TimeSpan.FromHours(value),
                "d" => TimeSpan.FromDays(value),
                _ => TimeSpan.FromSeconds(value),
            };
        }

        return result;
    }

    /// <summary>
    /// "ms" is listed before "m" so that "500ms" is read as milliseconds.
    /// </summary>
    [GeneratedRegex(@"(\d+(?:\.\d+)?)(ms|s|m|h|d)?")]
    private static partial Regex DurationPartRegex();
}
