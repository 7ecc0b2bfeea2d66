/*
 * Turns text into lowercase identifiers. Slugify keeps letters and digits and collapses every
 * other run into one separator, so with '-' "Hello, World!" becomes "hello-world". ToKebabCase
 * splits at lowercase-to-uppercase steps and at underscores, so "UserName_id" becomes
 * "user-name-id".
 */
using System.Text;
using System.Text.RegularExpressions;

namespace Belvara.Common.Utils;

public static partial class TextUtils
{
    public static string Slugify(string text, char separator)
    {
        var sb = new StringBuilder(text.Length);
        foreach (var c in text.ToLowerInvariant())
        {
            if (char.IsLetterOrDigit(c))
            {
                sb.Append(c);
            }
            else if (sb.Length > 0 && sb[^1] != separator)
            {
                sb.Append(separator);
            }
        }

        return sb.ToString().TrimEnd(separator);
    }

    public static string ToKebabCase(string text)
        => WordBoundaryRegex().Replace(text, "$1-$2").Replace('_', '-').ToLowerInvariant();

    [GeneratedRegex("([a-z0-9])([A-Z])")]
    private static partial Regex WordBoundaryRegex();
}
