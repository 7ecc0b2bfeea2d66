/*
 * Turns an operation and its request into an HttpRequestMessage, and turns a parsed cURL command
 * into a body type with its content. Both paths look up an IRequestContentConverter by
 * RestRequestContentType in a dictionary built once from the injected converters. Convert builds
 * the URI from the endpoint, path and query parameters, then takes the body from the converter. It
 * then applies the listed headers, a default content type, computed auth and the HTTP version
 * settings, in that order.
 */
using System.Net.Http.Headers;
using Belvara.Core.Api.Auth;
using Belvara.Core.Curl;
using Belvara.Data.Api.Models;
using Belvara.Rest.Core.Exceptions;
using Belvara.Rest.Core.RequestContentConverter;
using Belvara.Rest.Core.Tracing;
using Belvara.Rest.Core.Utils;
using Belvara.Rest.Data.Models;

namespace Belvara.Rest.Core.Invoker;

/// <summary>
/// Builds the HTTP request from an operation whose templates and path parameters are already
/// rendered, and picks the body type of a cURL command.
/// </summary>
public class RestRequestConverter
{
    private const string ContentHeaderPrefix = "Content-";
    private const string AuthorizationHeader = "Authorization";

    private readonly Dictionary<RestRequestContentType, IRequestContentConverter> _convertersByType;

    public RestRequestConverter(IEnumerable<IRequestContentConverter> converters)
    {
        // Two converters with the same content type make ToDictionary throw. A content type with
        // no converter throws KeyNotFoundException when it is looked up.
        _convertersByType = converters.ToDictionary(x => x.RequestContentType, x => x);
    }

    public async Task<HttpRequestMessage> Convert(IOperationWithDetail<RestOperationDetail, RestRequest> operation, RestRequest request, IOperationAuthState? authState)
    {
        var details = operation.Details;
        var requestMessage = new HttpRequestMessage(new HttpMethod(details.Method), BuildUri(details));

        // A null body is replaced with empty content, so the header steps below always have
        // content headers to write to.
        var content = await _convertersByType[request.ContentType].Convert(operation, request) ?? new EmptyHttpContent();
        requestMessage.Content = content;

        var contentTypeSet = false;
        foreach (var (key, value, ignored) in details.Headers ?? [])
        {
            if (ignored)
            {
                continue;
            }

            // Content headers belong to the content; a header given here replaces the converter's.
            if (key.StartsWith(ContentHeaderPrefix, StringComparison.OrdinalIgnoreCase))
            {
                // Because the header is removed first, a Content- header repeated in the list
                // keeps only its last value.
                content.Headers.Remove(key);
                contentTypeSet |= key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase);
                if (!content.Headers.TryAddWithoutValidation(key, value))
                {
                    throw new InvalidHeaderException(key);
                }
            }
            else if (!requestMessage.Headers.TryAddWithoutValidation(key, value))
            {
                // Other content headers, such as Expires or Last-Modified, fail here too, because
                // request headers refuse content headers. A repeated non-content key adds a second
                // value instead.
                throw new InvalidHeaderException(key);
            }
        }

        // Only the media type is replaced, so a charset or multipart boundary stays.
        if (!contentTypeSet && RestContentTypeMapper.TryGetDefaultMimeTypeForRequestContentType(request.ContentType, out var mimeType))
        {
            content.Headers.ContentType ??= new MediaTypeHeaderValue(mimeType!);
            content.Headers.ContentType.MediaType = mimeType;
        }

        if (authState is { AuthType: AuthType.ComputedValue })
        {
            // Only computed-value auth is written here, after the listed headers.
            requestMessage.Headers.TryAddWithoutValidation(AuthorizationHeader, authState.State.PrefixedAuthValue);
        }

        // Version and version policy keep the HttpRequestMessage defaults unless the details set
        // them.
        if (details.Version is { } version)
        {
            requestMessage.Version = version.ToVersion();
        }

        if (details.VersionPolicy is { } versionPolicy)
        {
            requestMessage.VersionPolicy = versionPolicy.ToPolicy();
        }

        RestTracing.Log.RequestStart(requestMessage);
        return requestMessage;
    }

    /// <summary>
    /// A body given without a known content type is kept as raw text.
    /// </summary>
    public (RestRequestContentType ContentType, object? Content) ParseCurlCommand(CurlCliOptions command)
    {
        // Any form field forces Multipart, whatever the Content-Type header says. Otherwise the
        // header's media type picks the type, and a missing header reaches the mapper as null.
        var contentType = command.FormFields?.Any() == true || command.FormFieldStrings?.Any() == true
            ? RestRequestContentType.Multipart
            : RestContentTypeMapper.GetRequestContentTypeForMimeType(command.Headers.ContentType?.MediaType);

        if (contentType == RestRequestContentType.None && command.Data != null)
        {
            contentType = RestRequestContentType.Raw;
        }

        return (contentType, _convertersByType[contentType].ParseCurl(command));
    }

    private static Uri BuildUri(RestOperationDetail details)
    {
        // Only absolute http or https endpoints pass; for example, a relative "api/v1" or an
        // "ftp:" endpoint throws InvalidEndpointException.
        if (!Uri.TryCreate(details.Endpoint, UriKind.Absolute, out var endpoint) || endpoint.Scheme is not ("http" or "https"))
        {
            throw new InvalidEndpointException(details.Endpoint);
        }

        var url = endpoint.AbsoluteUri.TrimEnd('/') + "/" + details.Path.TrimStart('/');
        // Keys and values are percent-escaped and ignored entries are left out, so a="x y" and
        // b="1" give "a=x%20y&b=1".
        var query = string.Join('&', (details.QueryParams ?? [])
            .Where(x => !x.Ignored)
            .Select(x => Uri.EscapeDataString(x.Key) + "=" + Uri.EscapeDataString(x.Value)));
        if (query.Length > 0)
        {
            // Uses "&" when the URL already contains a "?", for example from a query in the path;
            // otherwise it starts the query with "?".
            url += (url.Contains('?') ? "&" : "?") + query;
        }

        // If the joined text no longer parses as an absolute URL, InvalidPathUrlException is
        // thrown with that text.
        return Uri.TryCreate(url, UriKind.Absolute, out var uri) ? uri : throw new InvalidPathUrlException(url);
    }
}
