/*
 * Reads collection and environment JSON files through an injected file-system abstraction and
 * deserializes them into the model classes. Both methods share one static options instance that
 * carries a fixed set of custom converters. General defaults keep property matching
 * case-sensitive, so JSON names must match the JsonPropertyName attributes exactly.
 */
using System.IO.Abstractions;
using System.Text.Json;
using System.Text.Json.Serialization;
using Belvara.Importer.Postman.Converters;
using Belvara.Importer.Postman.Models;
using Environment = Belvara.Importer.Postman.Models.Environment;

namespace Belvara.Importer.Postman;

internal class PostmanDeserializer
{
    // https://schema.postman.com/json/collection/v2.0.0/docs/index.html
    private static readonly JsonSerializerOptions JsonSettings = new(JsonSerializerDefaults.General)
    {
        Converters =
        {
            new ItemUnionConverter(),
            new AuthTypeConverter(),
            new HostConverter(),
            new UrlConverter(),
            new UrlPathConverter(),
            new PathElementConverter(),
            new DescriptionUnionConverter(),
            new VariableTypeConverter(),
            new CollectionVersionConverter(),
            new RequestUnionConverter(),
            new SrcConverter(),
            new ModeConverter(),
            new HeaderUnionConverter(),
            new ResponseConverter(),
            new HeadersConverter(),
            new HeaderElementConverter(),
            new ResponseTimeConverter(),
        },
    };

    private readonly IFileSystem _fileSystem;

    public PostmanDeserializer(IFileSystem fileSystem)
    {
        _fileSystem = fileSystem;
    }

    /// <summary>
    /// The stream is disposed asynchronously once deserialization finishes. A JSON null gives null,
    /// and a missing file or malformed JSON surfaces as an exception.
    /// </summary>
    internal async Task<Environment?> DeserializeEnvironment(string filePath)
    {
        await using var fs = OpenFile(filePath);
        return await JsonSerializer.DeserializeAsync<Environment>(fs, JsonSettings);
    }

    internal async Task<Collection?> DeserializeCollection(string filePath)
    {
        await using var fs = OpenFile(filePath);
        return await JsonSerializer.DeserializeAsync<Collection>(fs, JsonSettings);
    }

    /// <summary>
    /// Opens a read stream that the caller must dispose.
    /// </summary>
    private FileSystemStream OpenFile(string filePath)
    {
        return _fileSystem.File.OpenRead(filePath);
    }
}
