/*
 * Turns parsed folders, REST requests and gRPC requests into a DirectoryImport tree. The public
 * ResolveOperations groups each kind by parent id once, then a recursive overload walks down from
 * the workspace id, adding a subdirectory per folder and an operation per request. REST requests
 * go through URL splitting and header, parameter and body conversion; gRPC requests get a dotted
 * method name, an http(s) endpoint and JSON body text.
 */
using System.Text.RegularExpressions;
using Belvara.Data.Api.FileSystem;
using Belvara.Data.Api.Models;
using Belvara.Data.Models;
using Belvara.Grpc.Data.Models;
using Belvara.Importer.Api.Models;
using Belvara.Importer.Insomnia.Models;
using Belvara.Rest.Data.Models;
using Belvara.Rest.Data.Models.RequestContent;
using DirectoryImport = Belvara.Importer.Api.Models.DirectoryImport;
using GrpcRequest = Belvara.Importer.Insomnia.Models.GrpcRequest;
using RestRequest = Belvara.Rest.Data.Models.RestRequest;

namespace Belvara.Importer.Insomnia;

internal class OperationResolver(AuthConfigResolver authConfigResolver, IPathProvider pathProvider)
{
  private static readonly Regex RestUrlRegex = new("^([^/]+(?:://)[^/]+)/?(.*)$");

  private readonly AuthConfigResolver authConfigResolver = authConfigResolver;
  private readonly IPathProvider pathProvider = pathProvider;

  /// <summary>
  /// Builds the lookups once so each recursion level finds its children by key; the returned root
  /// has an empty name and holds the workspace's direct children.
  /// </summary>
  internal DirectoryImport ResolveOperations(
    string workspaceId,
    IEnumerable<RequestGroup> folders,
    IEnumerable<Request> requests,
    IEnumerable<GrpcRequest> grpcRequests)
  {
    var rootDirectory = new DirectoryImport(string.Empty);
    var foldersByParentId = folders
      .GroupBy(f => f.ParentId)
      .ToDictionary(g => g.Key, g => g.ToList());
    var requestsByParentId = requests
      .GroupBy(f => f.ParentId)
      .ToDictionary(g => g.Key, g => g.ToList());
    var grpcRequestsByParentId = grpcRequests
      .GroupBy(f => f.ParentId)
      .ToDictionary(g => g.Key, g => g.ToList());

    this.ResolveOperations(rootDirectory, workspaceId, foldersByParentId, requestsByParentId, grpcRequestsByParentId);
    return rootDirectory;
  }

  /// <summary>
  /// Depth-first: each folder's subtree is filled before the next folder, and within a directory
  /// folders come before REST operations, which come before gRPC ones, each in input order. Items
  /// whose parent chain never reaches the starting id are never visited.
  /// </summary>
  private void ResolveOperations(
    DirectoryImport parent,
    string parentId,
    Dictionary<string, List<RequestGroup>> foldersByParentId,
    Dictionary<string, List<Request>> requestsByParentId,
    Dictionary<string, List<GrpcRequest>> grpcRequestsByParentId)
  {
    // A parent with no entry in a lookup, such as an empty folder, yields an empty list instead of
    // a missing-key error.
    var folders = foldersByParentId.GetValueOrDefault(parentId, []);
    foreach (var folder in folders)
    {
      var folderItem = new DirectoryImport(this.pathProvider.ReplaceInvalidFileNameCharacters(folder.Name));
      parent.Directories.Add(folderItem);
      this.ResolveOperations(folderItem, folder.Id, foldersByParentId, requestsByParentId, grpcRequestsByParentId);
    }

    var requests = requestsByParentId.GetValueOrDefault(parentId, []);
    foreach (var request in requests)
    {
      var operation = this.ResolveRestOperation(request);
      if (operation != null)
      {
        parent.Operations.Add(operation);
      }
    }

    var grpcRequestsForFolder = grpcRequestsByParentId.GetValueOrDefault(parentId, []);
    foreach (var grpcRequest in grpcRequestsForFolder)
    {
      var operation = this.ResolveGrpcOperation(grpcRequest);
      parent.Operations.Add(operation);
    }
  }

  private IOperationWithDetail? ResolveRestOperation(Request request)
  {
    // GraphQL requests have no REST mapping here; the null return makes the caller skip them.
    if (request.Body?.MimeType == "application/graphql")
    {
      return null;
    }

    // Sets a missing method on the input model itself, so both the detail Method and TypeHint
    // below see GET.
    request.Method ??= "GET";
    var (endpoint, path) = this.ConvertRequestUrl(request.Url, request.PathParameters);

    // Each operation holds exactly one request, built from the body.
    var operation = new OperationWithDetail<RestOperationDetail, RestRequest>
    {
      Name = this.pathProvider.ReplaceInvalidFileNameCharacters(request.Name),
      AuthId = this.authConfigResolver.Resolve(request.Authentication),
      Requests =
      [
        this.ConvertBody(request.Body)
      ],
      Details = new RestOperationDetail
      {
        Method = request.Method,
        Endpoint = endpoint,
        Path = path,
        QueryParams = this.ConvertQueryParams(request.Parameters),
        Headers = this.ConvertHeaders(request.Headers),
        PathParams = this.ConvertPathParams(request.PathParameters)
      },
      InvokerName = "rest",
      OperationType = OperationType.Unary,
      TypeHint = request.Method
    };

    return operation;
  }

  private IOperationWithDetail ResolveGrpcOperation(GrpcRequest request)
  {
    // MethodFqn turns a slash path into dots: "/pkg.Svc/Call" trims to "pkg.Svc/Call", then
    // becomes "pkg.Svc.Call"; a missing name becomes empty. A null URL is passed on as empty.
    var operation = new OperationWithDetail<GrpcOperationDetail, Grpc.Data.Models.GrpcRequest>
    {
      Name = this.pathProvider.ReplaceInvalidFileNameCharacters(request.Name),
      Requests =
      [
        this.ConvertGrpcBody(request.Body)
      ],
      Details = new GrpcOperationDetail
      {
        MethodFqn = request.ProtoMethodName?.Trim('/').Replace('/', '.') ?? string.Empty,
        Endpoint = this.ConvertGrpcRequestUrl(request.Url ?? string.Empty),
        Metadata = this.ConvertMetadata(request.Metadata)
      },
      TypeHint = "grpc",
      OperationType = OperationType.Unary,
      InvokerName = "grpc"
    };

    return operation;
  }

  /// <summary>
  /// Headers and gRPC metadata map the same way: missing names or values become empty strings, the
  /// disabled flag becomes Ignored, and a null list gives an empty one.
  /// </summary>
  private List<RestKeyValueEntry> ConvertHeaders(List<Header>? headers)
    => headers?.Select(h => new RestKeyValueEntry
    {
      Key = h.Name ?? string.Empty,
      Value = h.Value ?? string.Empty,
      Ignored = h.Disabled
    }).ToList() ?? [];

  private List<GrpcMetadataEntry> ConvertMetadata(List<Header>? headers)
    => headers?.Select(h => new GrpcMetadataEntry
    {
      Key = h.Name ?? string.Empty,
      Value = h.Value ?? string.Empty,
      Ignored = h.Disabled
    }).ToList() ?? [];

  private string ConvertGrpcRequestUrl(string url)
  {
    if (url.StartsWith("grpcs://", StringComparison.Ordinal))
    {
      return url.Replace("grpcs://", "https://", StringComparison.Ordinal);
    }

    if (url.StartsWith("grpc://", StringComparison.Ordinal))
    {
      return "http://" + url["grpc://".Length..];
    }

    return "http://" + url;
  }

  /// <summary>
  /// Rewrites ":name" path parameters to "{name}" before splitting the URL into endpoint and path.
  /// </summary>
  private (string Endpoint, string Path) ConvertRequestUrl(string? url, List<PathParam> pathParams)
  {
    if (url == null)
    {
      return (string.Empty, string.Empty);
    }

    // Longest names go first so a short name cannot clobber a longer one sharing its prefix: with
    // "id" and "idx", "/x/:idx" becomes "/x/{idx}", not "/x/{id}x".
    foreach (var pathParam in pathParams.OrderByDescending(p => p.Name.Length))
    {
      url = url.Replace(":" + pathParam.Name, "{" + pathParam.Name + "}", StringComparison.Ordinal);
    }

    var endpoint = url;
    var path = string.Empty;
    var match = RestUrlRegex.Match(endpoint);
    // On no match, such as a URL without a scheme, the whole URL stays the endpoint and the path
    // stays empty.
    if (match.Success)
    {
      endpoint = match.Groups[1].Value;
      path = match.Groups[2].Value;
    }

    return (endpoint, path);
  }

  /// <summary>
  /// A null disabled flag counts as enabled.
  /// </summary>
  private List<RestKeyValueEntry> ConvertQueryParams(List<QueryParam> queryParams)
    => queryParams.ConvertAll(p => new RestKeyValueEntry
    {
      Key = p.Name,
      Value = p.Value ?? string.Empty,
      Ignored = p.Disabled ?? false
    });

  /// <summary>
  /// Ignored is not set here, so it keeps its default.
  /// </summary>
  private List<RestKeyValueEntry> ConvertPathParams(List<PathParam> pathParams)
    => pathParams.ConvertAll(p => new RestKeyValueEntry
    {
      Key = p.Name,
      Value = p.Value ?? string.Empty,
    });

  /// <summary>
  /// Chooses the content type from the body's MIME type; an empty MIME type counts as raw text,
  /// while a null body or any unlisted type, including a null MIME type, yields a request with no
  /// content.
  /// </summary>
  private RestRequest ConvertBody(Body? body)
  {
    return body?.MimeType switch
    {
      "application/json" =>
        new RestRequest { ContentType = RestRequestContentType.Json, Content = body.Text ?? string.Empty },
      "text/plain" or "" => new RestRequest { ContentType = RestRequestContentType.Raw, Content = body.Text ?? string.Empty },
      "application/xml" => new RestRequest { ContentType = RestRequestContentType.Xml, Content = body.Text ?? string.Empty },
      "text/yaml" => new RestRequest { ContentType = RestRequestContentType.Yaml, Content = body.Text ?? string.Empty },
      "application/octet-stream" => new RestRequest
      {
        ContentType = RestRequestContentType.File,
        Content = new FileRequestContent { Path = body.FileName ?? string.Empty }
      },
      "multipart/form-data" => new RestRequest
      {
        ContentType = RestRequestContentType.Multipart,
        Content = new MultipartRequestContent { Entries = this.ConvertMultipart(body.Params) }
      },
      "application/x-www-form-urlencoded" => new RestRequest
      {
        ContentType = RestRequestContentType.UrlEncodedForm,
        Content = new UrlEncodedFormRequestContent
        {
          Entries = body.Params.ConvertAll(x => new RestKeyValueEntry
          {
            Key = x.Name,
            Value = x.Value ?? string.Empty
          })
        }
      },
      _ => new RestRequest { ContentType = RestRequestContentType.None }
    };
  }

  /// <summary>
  /// A missing body or missing text becomes the empty JSON object "{}".
  /// </summary>
  private Grpc.Data.Models.GrpcRequest ConvertGrpcBody(GrpcBody? body) => new()
  {
    JsonContent = body?.Text ?? "{}"
  };

  /// <summary>
  /// Only a param typed "file" becomes a file entry pointing at its file name; every other param,
  /// including one with no type, becomes raw text from its value. Null or empty input gives an
  /// empty list.
  /// </summary>
  private List<MultipartRequestContentEntry> ConvertMultipart(List<Param>? parameters)
  {
    var list = new List<MultipartRequestContentEntry>();
    if (parameters == null || parameters.Count == 0)
    {
      return list;
    }

    foreach (var param in parameters)
    {
      var entry = new MultipartRequestContentEntry { Name = param.Name };
      if (param.Type == "file")
      {
        entry.Type = MultipartRequestContentType.File;
        entry.FileContent = new MultipartFileContent { Path = param.FileName ?? string.Empty };
      }
      else
      {
        entry.Type = MultipartRequestContentType.Raw;
        entry.TextContent = new MultipartTextContent { Content = param.Value ?? string.Empty };
      }

      list.Add(entry);
    }

    return list;
  }
}
