/*
 * Reads process environment variables, either expanding %NAME% references or listing the variables
 * under a prefix with that prefix removed.
 */
using System.Collections;

namespace Belvara.Common.Utils;

public static class EnvironmentUtils
{
    public static string ExpandEnvironmentVariables(string value) => Environment.ExpandEnvironmentVariables(value);

    public static IEnumerable<(string Key, string Value)> ListWithStrippedPrefix(string prefix)
    {
        foreach (DictionaryEntry entry in Environment.GetEnvironmentVariables())
        {
            var key = (string)entry.Key;
            // The prefix match ignores case, and a key equal to the prefix is skipped: with prefix
            // "APP_", the key "app_Port" yields "Port".
            if (key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && key.Length > prefix.Length)
            {
                yield return (key[prefix.Length..], entry.Value as string ?? string.Empty);
            }
        }
    }
}
