/*
 * Escapes SQL LIKE wildcards so a value matches literally.
 */
using System;

namespace Belvara.Data.Utils;

public static class SqlUtils
{
    public const char DefaultEscapeChar = '$';

    public static string EscapeLike(string like, char escapeChar = DefaultEscapeChar)
    {
        // The escape character is doubled first so the escapes added for % and _ are not doubled
        // again. For example, "5%_$" becomes "5$%$_$$".
        return like
                .Replace(escapeChar.ToString(), $"{escapeChar}{escapeChar}", StringComparison.InvariantCulture)
                .Replace("%", escapeChar + "%", StringComparison.InvariantCulture)
                .Replace("_", escapeChar + "_", StringComparison.InvariantCulture);
    }
}
