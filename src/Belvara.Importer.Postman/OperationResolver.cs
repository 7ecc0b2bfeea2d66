/*
 * Turns a parsed collection's item tree into a directory tree of importable REST operations. The
 * public ResolveOperations creates an unnamed root, and the private overload walks the items depth
 * first. It adds a sanitized subdirectory for each named folder and one operation for each named
 * request. ResolveOperation splits each URL into endpoint, path and query entries, maps headers,
 * body and options, and keeps event scripts as commented-out text. Folder and request auth go
 * through the shared AuthConfigResolver.
 */
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using Belvara.Data.Api.FileSystem;
using Belvara.Data.Api.Models;
using Belvara.Data.Models;
using Belvara.Importer.Api.Models;
using Belvara.Importer.Postman.Models;
using Belvara.Rest.Data.Models;
using Belvara.Rest.Data.Models.RequestContent;

namespace Belvara.Importer.Postman;

internal class OperationResolver
{
    /// <summary>
    /// Prefixed to every imported script line, so each line becomes a JavaScript line comment
    /// rather than live code.
    /// </summary>
    private const string JsComment = "// ";

    private static readonly Regex RestUrlRegex =
        new("^([^/]+(?:://)[^/]+)/?(.*)$");

    private readonly AuthConfigResolver _authConfigResolver;
    private readonly IPathProvider _pathProvider;

    public OperationResolver(AuthConfigResolver authConfigResolver, IPathProvider pathProvider)
    {
        _authConfigResolver = authConfigResolver;
        _pathProvider = pathProvider;
    }

    /// <summary>
    /// Null or empty input yields null rather than an empty root.
    /// </summary>
    internal DirectoryImport? ResolveOperations(List<ItemUnion>? items)
    {
        if (items == null || items.Count == 0)
        {
            return null;
        }

        var directoryImport = new DirectoryImport(string.Empty);
        ResolveOperations(items, directoryImport);
        return directoryImport;
    }

    /// <summary>
    /// Each folder's directory is added to its parent before recursion fills it. Items with neither
    /// a named folder nor a named request are skipped, as are requests that ResolveOperation
    /// rejects.
    /// </summary>
    private void ResolveOperations(List<ItemUnion>? items, DirectoryImport parent)
    {
        if (items == null || items.Count == 0)
        {
            return;
        }

        foreach (var item in items)
        {
            // The folder branch wins, and an item whose folder has no name falls through to the
            // request check.
            if (item.Folder?.Name != null)
            {
                var folder = item.Folder;
                var newDirectory = new DirectoryImport(_pathProvider.ReplaceInvalidFileNameCharacters(item.Folder.Name, '_'))
                {
                    AuthId = _authConfigResolver.Resolve(folder.Auth),
                };
                parent.Directories.Add(newDirectory);
                ResolveOperations(item.Folder.Item, newDirectory);
            }
            else if (item.Item?.Name != null)
            {
                var operation = ResolveOperation(item.Item);
                if (operation != null)
                {
                    parent.Operations.Add(operation);
                }
            }
        }
    }

    private IOperationWithDetail? ResolveOperation(Item item)
    {
        // A request given as a bare string is treated as just its URL. When a RequestClass exists,
        // the GET default below writes into that model object, and the method also becomes the
        // type hint.
        var requestClass = item.Request.RequestClass ?? new RequestClass { Url = item.Request.String };

        requestClass.Method ??= "GET";

        // GraphQL bodies are not converted, and returning null makes the caller drop the request.
        if (requestClass.Body?.Mode is Mode.Graphql)
        {
            return null;
        }

        var (endpoint, path, queryParams) = ConvertRequestUrl(requestClass.Url);

        // Each operation carries exactly one request, built from the body. The redirect and
        // certificate flags are true only when the item's option is explicitly false; otherwise
        // they stay null rather than false.
        return new OperationWithDetail<RestOperationDetail, RestRequest>
        {
            Name = _pathProvider.ReplaceInvalidFileNameCharacters(item.Name, '_'),
            Requests = [ConvertBody(requestClass.Body)],
            Script = ResolveOperationScript(item.Event),
            AuthId = _authConfigResolver.Resolve(requestClass.Auth),
            Details = new RestOperationDetail
            {
                Method = requestClass.Method,
                Endpoint = endpoint,
                Path = path,
                QueryParams = queryParams,
                Headers = ConvertHeaders(requestClass.Header?.HeaderArray),
                DisableAutoRedirect =
                    item.Options?.FollowRedirects is false ? true : null,
                DisableServerCertificateValidation =
                    item.Options?.StrictSsl is false ? true : null,
            },
            InvokerName = "rest",
            OperationType = OperationType.Unary,
            TypeHint = requestClass.Method,
        };
    }

    /// <summary>
    /// Disabled headers are kept but marked ignored, null values become empty strings, and a
    /// missing list gives an empty list.
    /// </summary>
    private List<RestKeyValueEntry> ConvertHeaders(List<Header>? headers)
    {
        return headers?.Select(h => new RestKeyValueEntry
        {
            Key = h.Key,
            Value = h.Value ?? string.Empty,
            Ignored = h.Disabled ?? false,
        }).ToList() ?? [];
    }

    /// <summary>
    /// Returns the endpoint (scheme, host and optional port), the path after it and the query
    /// entries. Structured URLs are rebuilt from their parts, and plain strings are split with
    /// RestUrlRegex.
    /// </summary>
    private (string Endpoint, string Path, List<RestKeyValueEntry> Params) ConvertRequestUrl(
        Url? url)
    {
        if (url == null)
        {
            return (string.Empty, string.Empty, []);
        }

        var urlClass = url.Value.UrlClass;
        // A string URL has only Raw set, so it always takes the regex branch below.
        urlClass ??= new UrlClass { Raw = url.Value.String };

        var queryParams = urlClass.Query?.Select(qp => new RestKeyValueEntry
        {
            Key = qp.Key,
            Value = qp.Value ?? string.Empty,
            Ignored = qp.Disabled ?? false,
        }).ToList() ?? [];

        var rawPath = urlClass.Raw ?? string.Empty;

        // remove the query params from the raw path
        if (queryParams.Count > 0)
        {
            // This runs only when structured query entries exist: "a/b?x=1" with query [x] becomes
            // "a/b". A plain string URL keeps its query text in the path.
            rawPath = rawPath.Split('?')[0];
        }

        string endpoint;
        string path;

        if (urlClass is { Protocol: not null, Host: not null })
        {
            // A host given as segments is joined with dots, so ["api", "local"] becomes
            // "api.local".
            var host = string.IsNullOrEmpty(urlClass.Host.Value.String)
                ? string.Join('.', urlClass.Host.Value.StringArray!)
                : urlClass.Host.Value.String;
            endpoint = $"{urlClass.Protocol}://{host}";
            if (!string.IsNullOrEmpty(urlClass.Port))
            {
                endpoint += $":{urlClass.Port}";
            }

            path = rawPath.Replace(endpoint, string.Empty, StringComparison.Ordinal);
        }
        else
        {
            var match = RestUrlRegex.Match(rawPath);
            if (match.Success)
            {
                endpoint = match.Groups[1].Value;
                path = match.Groups[2].Value;
            }
            else
            {
                // With no scheme separator, the whole raw text becomes the endpoint and the path
                // is empty.
                endpoint = rawPath;
                path = string.Empty;
            }
        }

        return (endpoint, path, queryParams);
    }

    /// <summary>
    /// The body mode picks the content type. A null body, a null mode or any other mode yields a
    /// request with no content.
    /// </summary>
    private RestRequest ConvertBody(Body? body)
    {
        return body?.Mode switch
        {
            Mode.File => new RestRequest
            {
                ContentType = RestRequestContentType.File,
                Content = new FileRequestContent { Path = body.File?.Src ?? string.Empty },
            },
            Mode.Raw => new RestRequest
            {
                ContentType = ResolveRequestContentType(body.Options),
                Content = body.Raw ?? string.Empty,
            },
            Mode.Formdata => new RestRequest
            {
                ContentType = RestRequestContentType.Multipart,
                Content = new MultipartRequestContent { Entries = ConvertMultipart(body.Formdata) },
            },
            Mode.Urlencoded => new RestRequest
            {
                ContentType = RestRequestContentType.UrlEncodedForm,
                Content = new UrlEncodedFormRequestContent
                {
                    Entries = body.Urlencoded?.Select(x => new RestKeyValueEntry
                        {
                            Key = x.Key,
                            Value = x.Value ?? string.Empty,
                            Ignored = x.Disabled ?? false,
                        })
                        .ToList() ?? [],
                },
            },
            _ => new RestRequest
            {
                ContentType = RestRequestContentType.None,
            },
        };
    }

    private List<MultipartRequestContentEntry> ConvertMultipart(List<FormParameter>? parameters)
    {
        var result = new List<MultipartRequestContentEntry>();
        if (parameters == null)
        {
            return result;
        }

        foreach (var parameter in parameters)
        {
            var entry = new MultipartRequestContentEntry
            {
                Name = parameter.Key,
                ContentType = parameter.ContentType ?? string.Empty,
            };
            // Only the exact, case-sensitive type "file" is read as a file upload, with its Src
            // string as the path; any other or missing type is sent as text.
            if (parameter.Type == "file")
            {
                entry.Type = MultipartRequestContentType.File;
                entry.FileContent = new MultipartFileContent { Path = parameter.Src?.String ?? string.Empty };
            }
            else
            {
                entry.Type = MultipartRequestContentType.Raw;
                entry.TextContent = new MultipartTextContent { Content = parameter.Value ?? string.Empty };
            }

            result.Add(entry);
        }

        return result;
    }

    /// <summary>
    /// Ordering descending on the bool puts pre-request events first, and the sort is stable, so
    /// the others keep their order. Exec may be an array of lines or one string, and empty lines
    /// are dropped.
    /// </summary>
    private OperationScript? ResolveOperationScript(List<Event>? events)
    {
        if (events == null || events.Count == 0)
        {
            return null;
        }

        var script = new StringBuilder();
        foreach (var scriptSource in events.OrderByDescending(e => e.Listen == "prerequest")
                     .Select(e => e.Script?.Exec))
        {
            var lines = scriptSource?.StringArray ?? [scriptSource?.String ?? string.Empty];

            foreach (var line in lines.Where(e => !string.IsNullOrEmpty(e)))
            {
                script.Append(JsComment);
                script.AppendLine(line);
            }
        }

        // Null when every script line was empty.
        if (script.Length == 0)
        {
            return null;
        }

        return new OperationScript { Content = script.ToString() };
    }

    /// <summary>
    /// Matching is case-insensitive, so "JSON" gives Json; a missing or unknown language gives Raw.
    /// </summary>
    private RestRequestContentType ResolveRequestContentType(BodyOptions? bodyOptions)
    {
        return bodyOptions?.Raw?.Language?.ToLowerInvariant() switch
        {
            "json" => RestRequestContentType.Json,
            "yml" => RestRequestContentType.Yaml,
            "yaml" => RestRequestContentType.Yaml,
            "xml" => RestRequestContentType.Xml,
            _ => RestRequestContentType.Raw,
        };
    }
}
