/*
 * Flattens headers into one entry per value, so a header with two values yields two entries
 * sharing its key; the iterator runs lazily on enumeration.
 */
using System.Net.Http.Headers;
using Belvara.Rest.Data.Models;

namespace Belvara.Rest.Core.Utils;

internal static class RestHeadersConverter
{
    internal static IEnumerable<RestKeyValueEntry> ConvertHeaders(HttpHeaders headers)
    {
        foreach (var header in headers)
        {
            foreach (var headerValue in header.Value)
            {
                yield return new RestKeyValueEntry { Key = header.Key, Value = headerValue };
            }
        }
    }
}
