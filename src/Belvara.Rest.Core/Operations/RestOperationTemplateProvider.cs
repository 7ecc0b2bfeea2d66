/*
 * Turns operations imported from OpenAPI documents into templates and applies them to user
 * operations. A lookup by import id and import stream id in the registry yields an
 * ImportedRestOperation. Method, path and import id are copied onto the operation, and the
 * declared header, query and path parameters are merged into its key/value lists. A generated JSON
 * or YAML example becomes the request body, and the Content-Type header is set to match. The
 * request overload of ApplyTemplate reads Details.ImportedOperationId, so the id overload must
 * have run first for it to find anything.
 */
using Belvara.Common.Utils;
using Belvara.Core.Api.Operations;
using Belvara.Data.Api.Models;
using Belvara.Rest.Core.Extensions;
using Belvara.Rest.Core.Importer;
using Belvara.Rest.Core.Models;
using Belvara.Rest.Core.Utils;
using Belvara.Rest.Core.Validation;
using Belvara.Rest.Data.Models;
using Belvara.Rest.Data.Models.RequestContent;
using Microsoft.Extensions.Logging;
using Microsoft.OpenApi.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belvara.Rest.Core.Operations;

public class RestOperationTemplateProvider : IOperationTemplateProvider<RestOperationDetail, RestRequest>
{
    /// <summary>
    /// Used both as the JSON body when no example can be generated and as the body of the default
    /// multipart entry.
    /// </summary>
    private const string EmptyJsonContent = "{}";
    private const string DefaultHttpMethod = "GET";
    private const string DefaultHttpPath = "/";
    private const string ContentTypeHeader = "Content-Type";

    private readonly RestRegistryAccessor _registryAccessor;
    private readonly RestExampleContentProvider _exampleContentProvider;
    private readonly ILogger<RestOperationTemplateProvider> _logger;

    public RestOperationTemplateProvider(RestRegistryAccessor registryAccessor, RestExampleContentProvider exampleContentProvider,
        ILogger<RestOperationTemplateProvider> logger)
    {
        _registryAccessor = registryAccessor;
        _exampleContentProvider = exampleContentProvider;
        _logger = logger;
    }

    public string ProviderName => "rest";

    /// <summary>
    /// Flattens the registry's per-stream map into one template per operation, each tagged with its
    /// stream key; SelectMany is deferred, so the registry is read when the result is enumerated.
    /// </summary>
    public IEnumerable<IOperationTemplate> GetTemplates()
    {
        return _registryAccessor.GetOperationsByImportStream().SelectMany(x => x.Value.Select(o => new RestOperationTemplate(o, x.Key)));
    }

    public void ApplyTemplate(IOperationWithDetail<RestOperationDetail, RestRequest> operation, string operationImportId)
    {
        // An id that is unknown in this import stream falls back to the plain GET "/" template
        // rather than failing.
        var templateOperation = _registryAccessor.GetOperationById(operationImportId, operation.ImportStreamId);
        if (templateOperation == null)
        {
            ApplyDefaultTemplate(operation);
            return;
        }

        operation.OperationType = Belvara.Data.Api.Models.OperationType.Unary;
        operation.TypeHint = templateOperation.HttpMethod;
        operation.Details.Method = templateOperation.HttpMethod;
        operation.Details.Path = templateOperation.HttpPath;
        operation.Details.ImportedOperationId = templateOperation.ImportId;

        // Runs after Method and Path are set, so the operation keeps its header, query and path
        // entries for the new template.
        ApplyImportedOperationInformation(operation, templateOperation);
    }

    /// <summary>
    /// Resets only type, method and path; ImportedOperationId, headers and parameters are left as
    /// they were.
    /// </summary>
    public void ApplyDefaultTemplate(IOperationWithDetail<RestOperationDetail, RestRequest> operation)
    {
        operation.OperationType = Belvara.Data.Api.Models.OperationType.Unary;
        operation.TypeHint = DefaultHttpMethod;
        operation.Details.Method = DefaultHttpMethod;
        operation.Details.Path = DefaultHttpPath;
    }

    public void ApplyTemplate(IOperationWithDetail<RestOperationDetail, RestRequest> operation, RestRequest request)
    {
        // Depends on ImportedOperationId already being stored; without a match the request is left
        // unchanged.
        var templateOperation = _registryAccessor.GetOperationById(operation.Details.ImportedOperationId, operation.ImportStreamId);
        if (templateOperation == null)
        {
            return;
        }

        // JSON is tried before YAML, so an operation declaring both schemas always gets a JSON
        // body. If neither yields content, the request keeps its existing content type and body.
        if (TryGetJsonExampleContent(templateOperation, out var jsonContent))
        {
            request.ContentType = RestRequestContentType.Json;
            request.Content = jsonContent;

            var contentType = RestContentTypeMapper.GetDefaultMimeTypeForRequestContentType(RestRequestContentType.Json)!;
            // Replaces any Content-Type header, in any casing, so the header always matches the
            // body just set.
            operation.Details.Headers = SetContentType(operation.Details.Headers, contentType);
        }
        else if (TryGetYamlExampleContent(templateOperation, out var yamlContent))
        {
            request.ContentType = RestRequestContentType.Yaml;
            request.Content = yamlContent;

            var contentType = RestContentTypeMapper.GetDefaultMimeTypeForRequestContentType(RestRequestContentType.Yaml)!;
            operation.Details.Headers = SetContentType(operation.Details.Headers, contentType);
        }
    }

    /// <summary>
    /// Replaces every request with one fresh request built from the template, then merges the
    /// imported parameters again. The merge runs after the Content-Type header is set, so a
    /// declared header parameter named Content-Type (in any case) replaces that header.
    /// </summary>
    public void ResetOperation(IOperationWithDetail<RestOperationDetail, RestRequest> operation)
    {
        operation.Requests.Clear();
        var request = new RestRequest();
        ApplyTemplate(operation, request);
        operation.Requests.Add(request);


        var templateOperation = _registryAccessor.GetOperationById(operation.Details.ImportedOperationId, operation.ImportStreamId);
        if (templateOperation != null)
        {
            ApplyImportedOperationInformation(operation, templateOperation);
        }
    }

    /// <summary>
    /// Returns the starting body for a content type the user switches to. JSON falls back to "{}"
    /// and YAML to an empty string when there is no example. An unknown id gives a null operation,
    /// which the helpers treat as "no example". File, multipart and form types get new content
    /// objects, and any value outside the enum throws.
    /// </summary>
    public object? GetExampleRequestContent(string importedOperationId, RestRequestContentType contentType, Guid? importStreamId)
    {
        var templateOperation = _registryAccessor.GetOperationById(importedOperationId, importStreamId);
        return contentType switch
        {
            RestRequestContentType.None => null,
            RestRequestContentType.Json => TryGetJsonExampleContent(templateOperation, out var jsonContent) ? jsonContent : EmptyJsonContent,
            RestRequestContentType.Yaml => TryGetYamlExampleContent(templateOperation, out var yamlContent) ? yamlContent : string.Empty,
            RestRequestContentType.File => new FileRequestContent(),
            RestRequestContentType.Multipart => NewMultipartRequestContent(),
            RestRequestContentType.Xml => string.Empty,
            RestRequestContentType.Raw => string.Empty,
            RestRequestContentType.UrlEncodedForm => new UrlEncodedFormRequestContent(),
            _ => throw new InvalidOperationException($"Invalid request content type {contentType}")
        };
    }

    /// <summary>
    /// Serializes the generated example object to JSON text; on failure the out value is an empty
    /// string.
    /// </summary>
    private bool TryGetJsonExampleContent(ImportedRestOperation? importedOperation, out string jsonContent)
    {
        if (!TryGetTextExampleContent(RestRequestContentType.Json, importedOperation, out var content))
        {
            jsonContent = string.Empty;
            return false;
        }

        jsonContent = JsonUtil.Serialize(content);
        return true;
    }

    /// <summary>
    /// Same as the JSON variant but serializes the generated example with YamlUtil.
    /// </summary>
    private bool TryGetYamlExampleContent(ImportedRestOperation? importedOperation, out string yamlContent)
    {
        if (!TryGetTextExampleContent(RestRequestContentType.Yaml, importedOperation, out var content))
        {
            yamlContent = string.Empty;
            return false;
        }

        yamlContent = YamlUtil.Serialize(content);
        return true;
    }

    /// <summary>
    /// Builds an example object from the schema the imported operation declares for this content
    /// type. The out value is only meaningful when the method returns true.
    /// </summary>
    private bool TryGetTextExampleContent(RestRequestContentType contentType, ImportedRestOperation? importedOperation, out object? content)
    {
        if (importedOperation == null || !importedOperation.OpenApiOperation.TryGetSchemaForContentType(contentType, out var schema))
        {
            content = false;
            return false;
        }

        try
        {
            content = _exampleContentProvider.NewExampleContent(schema);
            return true;
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Failed to generate example request content for content type {ContentType}", contentType);
            content = false;
            return false;
        }
    }

    /// <summary>
    /// The default multipart body is a single raw text entry carrying "{}" with the JSON mime type.
    /// </summary>
    private MultipartRequestContent NewMultipartRequestContent()
    {
        return new MultipartRequestContent
        {
            Entries = new List<MultipartRequestContentEntry>
            {
                new()
                {
                    ContentType = RestContentTypeMapper.GetDefaultMimeTypeForRequestContentType(RestRequestContentType.Json)!,
                    Type = MultipartRequestContentType.Raw,
                    TextContent = new MultipartTextContent
                    {
                        Content = EmptyJsonContent
                    }
                }
            }
        };
    }

    /// <summary>
    /// Uses the schema's own example when present, otherwise generates one and converts it to an
    /// OpenAPI value. The serializer can turn one parameter into several key/value pairs. An
    /// optional parameter produces entries marked Ignored, e.g. Required=false gives Ignored=true.
    /// </summary>
    private IEnumerable<RestKeyValueEntry> BuildParameters(OpenApiParameter param)
    {
        var example = param.Schema.Example ?? _exampleContentProvider.NewExampleContent(param.Schema).ToOpenApiAny();
        var serializedParameters = OpenApiSerializer.Serialize(param, example);
        return serializedParameters
            .Select(x => new RestKeyValueEntry { Ignored = !param.Required, Key = x.key, Value = x.value });
    }

    private void ApplyImportedOperationInformation(IOperationWithDetail<RestOperationDetail, RestRequest> operation, ImportedRestOperation importedOperation)
    {
        // Only parameters with both a schema and a location are kept. Grouping by location yields
        // one list per location, but only header, query and path are merged below; any other
        // location, such as cookie, is dropped.
        var operationParamsByType = importedOperation.OpenApiOperation.Parameters
            .Where(x => x.Schema is not null && x.In.HasValue)
            .GroupBy(x => x.In!)
            .ToDictionary(x => x.Key!.Value, x => x.ToList());

        operation.Details.Headers = MergeParameters(operation.Details.Headers, operationParamsByType, ParameterLocation.Header);
        operation.Details.QueryParams = MergeParameters(operation.Details.QueryParams, operationParamsByType, ParameterLocation.Query);
        operation.Details.PathParams = MergeParameters(operation.Details.PathParams, operationParamsByType, ParameterLocation.Path);
    }

    /// <summary>
    /// Returns the existing list untouched, possibly null, when this location has no imported
    /// parameters. Otherwise existing entries whose key matches an imported parameter name,
    /// ignoring case, are dropped and fresh entries are appended at the end. Example: existing
    /// [X-Id, Accept] and imported [x-id] give [Accept, x-id...]. Where it filters, ToList builds a
    /// new list, so the caller's original list is not modified.
    /// </summary>
    private List<RestKeyValueEntry>? MergeParameters(List<RestKeyValueEntry>? existingKeyValues,
        IReadOnlyDictionary<ParameterLocation, List<OpenApiParameter>> parametersByType, ParameterLocation parameterType)
    {
        parametersByType.TryGetValue(parameterType, out var importedParameters);
        if (importedParameters is null || importedParameters.Count == 0)
        {
            return existingKeyValues;
        }

        existingKeyValues ??= new();
        existingKeyValues = existingKeyValues
            .Where(x => importedParameters.All(h => !string.Equals(h.Name, x.Key, StringComparison.OrdinalIgnoreCase))).ToList();

        existingKeyValues.AddRange(importedParameters.SelectMany(BuildParameters));
        return existingKeyValues;
    }

    /// <summary>
    /// Unlike MergeParameters, this edits the given list in place (or creates one if null) and
    /// returns that same list.
    /// </summary>
    private List<RestKeyValueEntry> SetContentType(List<RestKeyValueEntry>? headers, string contentType)
    {
        headers ??= new();
        headers.RemoveAll(x => x.Key.Equals(ContentTypeHeader, StringComparison.OrdinalIgnoreCase));
        headers.Add(new()
        {
            Key = ContentTypeHeader,
            Value = contentType
        });

        return headers;
    }
}
