using Belvara.Rest.Core.Utils;
using Belvara.Rest.Data.Models;
using Microsoft.OpenApi.Models;

namespace Belvara.Rest.Core.Extensions;

public static class OpenApiOperationExtensions
{
    /// <summary>
    /// Takes the schema of the first request body media type that maps to the content type.
    /// </summary>
    public static bool TryGetSchemaForContentType(this OpenApiOperation operation, RestRequestContentType contentType, out OpenApiSchema schema)
    {
        foreach (var (mimeType, mediaType) in operation.RequestBody?.Content ?? new Dictionary<string, OpenApiMediaType>())
        {
            if (mediaType.Schema != null && RestContentTypeMapper.GetRequestContentTypeForMimeType(mimeType) == contentType)
            {
                schema = mediaType.Schema;
                return true;
            }
        }

        schema = null!;
        return false;
    }
}
