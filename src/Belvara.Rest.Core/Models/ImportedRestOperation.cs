/*
 * Holds one operation read from an OpenAPI document, together with the HTTP method and path it was
 * declared under.
 */
using Microsoft.OpenApi.Models;

namespace Belvara.Rest.Core.Models;

public sealed class ImportedRestOperation
{
    public ImportedRestOperation(string httpMethod, string httpPath, OpenApiOperation openApiOperation)
    {
        // The method and path joined by a space form the lookup key, e.g. "GET" and "/pets" give
        // "GET /pets".
        ImportId = httpMethod + " " + httpPath;
        HttpMethod = httpMethod;
        HttpPath = httpPath;
        OpenApiOperation = openApiOperation;
    }

    public string ImportId { get; }

    public string HttpMethod { get; }

    public string HttpPath { get; }

    public OpenApiOperation OpenApiOperation { get; }
}
