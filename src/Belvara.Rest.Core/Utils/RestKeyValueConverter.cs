/*
 * Groups entries by exact, case-sensitive key and joins each group's values with commas, so a=1
 * and a=2 become a="1,2".
 */
using Belvara.Rest.Data.Models;

namespace Belvara.Rest.Core.Utils;

internal static class RestKeyValueConverter
{
    private const char ValueSeparator = ',';

    internal static Dictionary<string, string> ConvertToDictionary(IEnumerable<RestKeyValueEntry> keyValuePairs) =>
        keyValuePairs
            .GroupBy(p => p.Key)
            .ToDictionary(g => g.Key, g => string.Join(ValueSeparator, g.Select(x => x.Value)));
}
