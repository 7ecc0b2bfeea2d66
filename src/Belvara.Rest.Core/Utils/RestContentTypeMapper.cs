/*
 * Maps between MIME type strings and the request and response content-type enums, derives file
 * extensions, and guesses a type from raw text. Lookups first try the exact string in
 * case-insensitive tables and only then a simplified form. SimplifyMimeType builds that form
 * through ParseMimeType and the MediaTypeMatcher regex: it keeps the type and swaps the subtype
 * for its suffix when one exists. Parse also decides whether a response body is text-based and
 * whether it is a stream of events.
 */
using System.Diagnostics.CodeAnalysis;
using System.Net.Http.Headers;
using System.Text.RegularExpressions;
using Belvara.Rest.Data.Models;

namespace Belvara.Rest.Core.Utils;

internal static class RestContentTypeMapper
{
    private const string FileExtensionPrefixToTrim = "x-";
    /// <summary>
    /// Splits "type/subtype+suffix;params" with lazy groups, so "application/vnd.api+json;
    /// charset=utf-8" yields application, vnd.api, json and the parameters. The 100 ms timeout
    /// makes a slow match throw RegexMatchTimeoutException.
    /// </summary>
    private static readonly Regex MediaTypeMatcher = new("^(?<type>.+?)\\/(?<subtype>.+?)(?:\\+(?<suffix>.+?))?(?:;(?<params>.+))?$", RegexOptions.Compiled, TimeSpan.FromMilliseconds(100.0));

    /// <summary>
    /// Suffixed keys such as application/stream+json and image/svg+xml are found only by exact
    /// lookup, since simplification would turn them into application/json and image/xml.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, RestResponseContentType> MimeTypeToResponseContentTypeMap = new Dictionary<string, RestResponseContentType>(StringComparer.OrdinalIgnoreCase)
    {
        ["application/json"] = RestResponseContentType.Json,
        ["text/json"] = RestResponseContentType.Json,

        ["application/xml"] = RestResponseContentType.Xml,
        ["text/html"] = RestResponseContentType.Html,
        ["text/xml"] = RestResponseContentType.Xml,

        ["text/yaml"] = RestResponseContentType.Yaml,
        ["application/x-yaml"] = RestResponseContentType.Yaml,

        ["application/stream+json"] = RestResponseContentType.Json,
        ["application/stream+xml"] = RestResponseContentType.Xml,

        // Image
        ["image/png"] = RestResponseContentType.Image,
        ["image/jpe"] = RestResponseContentType.Image,
        ["image/jpg"] = RestResponseContentType.Image,
        ["image/jpeg"] = RestResponseContentType.Image,
        ["image/gif"] = RestResponseContentType.Image,
        ["image/svg"] = RestResponseContentType.Svg,
        ["image/svg+xml"] = RestResponseContentType.Svg,
        ["image/bmp"] = RestResponseContentType.Image,
        ["image/x-bmp"] = RestResponseContentType.Image,
        ["image/webp"] = RestResponseContentType.Image,

        // Pdf
        ["application/pdf"] = RestResponseContentType.Pdf,

        // EventSource
        ["text/event-stream"] = RestResponseContentType.TextEventStream
    };

    /// <summary>
    /// Request enum values absent here, such as None, have no default MIME type.
    /// </summary>
    private static readonly IReadOnlyDictionary<RestRequestContentType, string> RequestContentTypeToMimeTypeMap = new Dictionary<RestRequestContentType, string>()
    {
        [RestRequestContentType.Json] = "application/json",
        [RestRequestContentType.Xml] = "application/xml",
        [RestRequestContentType.Yaml] = "text/yaml",
        [RestRequestContentType.Multipart] = "multipart/form-data",
        [RestRequestContentType.UrlEncodedForm] = "application/x-www-form-urlencoded"
    };

    /// <summary>
    /// Unlike the response table, text/html maps to the XML request type here.
    /// </summary>
    private static readonly Dictionary<string, RestRequestContentType> MimeTypeToRequestContentTypeMap = new(StringComparer.OrdinalIgnoreCase)
    {
        ["application/json"] = RestRequestContentType.Json,
        ["text/json"] = RestRequestContentType.Json,

        ["application/xml"] = RestRequestContentType.Xml,
        ["text/html"] = RestRequestContentType.Xml,
        ["text/xml"] = RestRequestContentType.Xml,

        ["text/yaml"] = RestRequestContentType.Yaml,
        ["application/x-yaml"] = RestRequestContentType.Yaml,

        ["multipart/form-data"] = RestRequestContentType.Multipart,

        ["application/x-www-form-urlencoded"] = RestRequestContentType.UrlEncodedForm
    };

    /// <summary>
    /// Consulted before parsing, because text/event-stream would otherwise produce ".event-stream".
    /// </summary>
    private static readonly Dictionary<string, string> MimeTypeToFileExtensionMap = new(StringComparer.OrdinalIgnoreCase)
    {
        // ReSharper disable once StringLiteralTypo
        ["text/event-stream"] = ".txt"
    };

    internal static string? GetFileNameExtension(string mimeType)
    {
        if (mimeType == null)
        {
            return null;
        }

        if (MimeTypeToFileExtensionMap.TryGetValue(mimeType, out var fileExtension)) // test before trimming off
        {
            return fileExtension;
        }

        if (!ParseMimeType(mimeType, out _, out var subType, out var suffix))
        {
            return null;
        }

        // The suffix wins over the subtype and a leading "x-" is dropped: image/svg+xml gives
        // ".xml" and application/x-yaml gives ".yaml". application/x- leaves nothing, so null is
        // returned.
        var result = (suffix ?? subType).ToLowerInvariant();

        if (result.StartsWith(FileExtensionPrefixToTrim, StringComparison.Ordinal))
        {
            var span = result.AsSpan();
            result = span[FileExtensionPrefixToTrim.Length..].ToString();
        }
        if (result.Length == 0)
        {
            return null;
        }

        return "." + result;
    }

    internal static RestResponseContentTypeInfo Parse(MediaTypeHeaderValue? mediaType)
    {
        var value = mediaType?.MediaType;
        // Starts as Unknown with Simplified set to the lowercased media type and the charset
        // copied from the header; the remaining fields are filled in below.
        var result = new RestResponseContentTypeInfo(RestResponseContentType.Unknown, value, value?.ToLowerInvariant(), false, false, mediaType?.CharSet);

        if (value == null)
        {
            return result; // this never happens in practice until we change the mapping from HttpResponseMessage -> RestResponse to allow Content-Type == null
        }

        // The exact lookup comes first so suffixed entries like application/stream+json keep their
        // own mapping and streamed flag. Only on a miss is the simplified form tried:
        // application/problem+json becomes application/json, parses as Json, and replaces
        // Simplified.
        if (MimeTypeToResponseContentTypeMap.TryGetValue(value, out var parsed))
        {
            result.Parsed = parsed;
            result.TextBased = IsTextBased(result.Simplified, result.Parsed);
            result.StreamedEvents = IsStreamedText(result.Simplified);
            return result;
        }

        var simplifiedMimeType = SimplifyMimeType(value);
        result.Parsed = MimeTypeToResponseContentTypeMap.GetValueOrDefault(simplifiedMimeType, RestResponseContentType.Unknown);

        result.Simplified = simplifiedMimeType;
        result.TextBased = IsTextBased(simplifiedMimeType, result.Parsed);
        result.StreamedEvents = IsStreamedText(simplifiedMimeType);
        return result;
    }

    internal static string GetDefaultMimeTypeForRequestContentType(RestRequestContentType requestContentType)
    {
        // Throws InvalidOperationException for any request type without a table entry.
        if (!TryGetDefaultMimeTypeForRequestContentType(requestContentType, out var mimeType))
        {
            throw new InvalidOperationException($"No default mime type for request content type {requestContentType}");
        }
        return mimeType!;
    }

    internal static bool TryGetDefaultMimeTypeForRequestContentType(RestRequestContentType requestContentType, out string? mimeType)
    {
        if (RequestContentTypeToMimeTypeMap.TryGetValue(requestContentType, out mimeType))
        {
            return true;
        }
        // On failure the out value is an empty string, not null.
        mimeType = string.Empty;
        return false;
    }

    internal static RestRequestContentType GetRequestContentTypeForMimeType(string? mimeType)
    {
        if (mimeType == null)
        {
            return RestRequestContentType.None;
        }

        // Falls back to the simplified form, so application/merge-patch+json maps to Json;
        // anything still unmatched, like a null input, gives None.
        if (MimeTypeToRequestContentTypeMap.TryGetValue(mimeType.ToLowerInvariant(), out var requestContentType))
        {
            return requestContentType;
        }

        var simplifiedMimeType = SimplifyMimeType(mimeType);
        return MimeTypeToRequestContentTypeMap.GetValueOrDefault(simplifiedMimeType, RestRequestContentType.None);
    }

    internal static string SimplifyMimeType(string mimeType)
    {
        // A string the regex rejects, for example one without a slash, is returned only
        // lowercased; on success any parameters after a semicolon are dropped.
        if (!ParseMimeType(mimeType, out var type, out var subType, out var suffix))
        {
            return mimeType.ToLowerInvariant();
        }

        var withoutSuffix = type.ToLowerInvariant() + "/" + (suffix ?? subType).ToLowerInvariant();

        return withoutSuffix;
    }

    public static RestResponseContentType GuessContentType(string? textData)
    {
        if (textData is null)
        {
            return RestResponseContentType.Unknown;
        }

        // Only the first and last characters of the trimmed text are checked, with no parsing:
        // "{...}" counts as Json and "<...>" as Xml, while a top-level array such as "[1]" stays
        // Unknown.
        textData = textData.Trim();
        if (IsJson(textData))
        {
            return RestResponseContentType.Json;
        }
        if (IsXml(textData))
        {
            return RestResponseContentType.Xml;
        }
        return RestResponseContentType.Unknown;
    }

    private static bool IsXml(string data)
    {
        return data.StartsWith('<') && data.EndsWith('>');
    }

    private static bool IsJson(string data)
    {
        return data.StartsWith('{') && data.EndsWith('}');
    }

    private static bool ParseMimeType(
        string mimeType,
        [NotNullWhen(true)] out string? type,
        [NotNullWhen(true)] out string? subType,
        out string? suffix)
    {
        var match = MediaTypeMatcher.Match(mimeType);
        if (!match.Success)
        {
            type = null;
            suffix = null;
            subType = null;
            return false;
        }

        type = match.Groups["type"].Value;
        subType = match.Groups["subtype"].Value;
        suffix = match.Groups["suffix"].Value;
        // An absent suffix group comes back as an empty string; turning it into null lets callers
        // write suffix ?? subType.
        if (suffix.Length == 0)
        {
            suffix = null;
        }
        return true;
    }

    private static bool IsStreamedText(string simplifiedMimeType)
    {
        // Compared against the lowercased simplified form, so letter case in the original header
        // does not affect the result.
        return simplifiedMimeType is
            "application/stream+json" or
            "application/stream+xml" or
            "text/event-stream";
    }

    /// <summary>
    /// Unknown types count as text only under "text/", and the listed structured types always do.
    /// Other known types such as Image or Pdf fall back to the streamed check.
    /// </summary>
    private static bool IsTextBased(string simplifiedMimeType, RestResponseContentType contentType) =>
        contentType switch
        {
            RestResponseContentType.Unknown => simplifiedMimeType.StartsWith("text/", StringComparison.Ordinal),
            RestResponseContentType.Json or RestResponseContentType.Xml or RestResponseContentType.Yaml or RestResponseContentType.Svg or RestResponseContentType.Html or RestResponseContentType.TextEventStream => true,
            _ => IsStreamedText(simplifiedMimeType)
        };
}
