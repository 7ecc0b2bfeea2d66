/*
 * Flattens key-value entries into a dictionary, grouping repeated keys and joining their values
 * with commas; null input gives an empty dictionary.
 */
using Belvara.Grpc.Data.Models;

namespace Belvara.Grpc.Core.Utils;

internal static class GrpcKeyValueConverter
{
    private const char ValueSeparator = ',';

    /// <summary>
    /// For entries a=1, a=2, b=3 the result is {a: "1,2", b: "3"}; values keep their input order,
    /// and keys are compared case-sensitively.
    /// </summary>
    internal static Dictionary<string, string> ConvertToDictionary(IEnumerable<GrpcKeyValueEntry>? keyValuePairs) =>
        keyValuePairs?
            .GroupBy(p => p.Key)
            .ToDictionary(g => g.Key, g => string.Join(ValueSeparator, g.Select(x => x.Value))) ??
        [];
}
