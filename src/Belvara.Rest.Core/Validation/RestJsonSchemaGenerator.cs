/*
 * Turns an OpenAPI schema into JSON schema text. It serializes the schema as OpenAPI v3 into a
 * pooled memory stream, then decodes the buffered bytes as UTF-8.
 */
using Microsoft.IO;
using Microsoft.OpenApi.Models;
using Microsoft.OpenApi.Writers;
using System.Text;

namespace Belvara.Rest.Core.Validation
{
    public class RestJsonSchemaGenerator
    {
        private readonly RecyclableMemoryStreamManager _memoryStreamPool;

        public RestJsonSchemaGenerator(RecyclableMemoryStreamManager memoryStreamPool)
        {
            _memoryStreamPool = memoryStreamPool;
        }

        public string GenerateJsonSchema(OpenApiSchema schema)
        {
            using var stream = _memoryStreamPool.GetStream();
            using var writer = new StreamWriter(stream);
            // InlineLocalReferences writes the targets of local references in place, so the output
            // does not depend on outside definitions.
            var jsonWriter = new OpenApiJsonWriter(writer, new OpenApiWriterSettings { InlineLocalReferences = true });

            schema.SerializeAsV3WithoutReference(jsonWriter);
            // Flush pushes the writer's buffered text into the stream; without it ToArray could
            // miss the tail. StreamWriter's default UTF-8 encoding writes no byte-order mark,
            // which matches the decoding.
            writer.Flush();
            return Encoding.UTF8.GetString(stream.ToArray());
        }
    }
}
