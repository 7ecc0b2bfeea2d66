/*
 * Reads an Insomnia export file from the injected file system and deserializes it as JSON, with
 * ResourceConverter handling the resource entries.
 */
using System.IO.Abstractions;
using System.Text.Json;
using System.Text.Json.Serialization;
using Belvara.Importer.Insomnia.Converters;
using Belvara.Importer.Insomnia.Models;

namespace Belvara.Importer.Insomnia;

internal class InsomniaDeserializer
{
    /// <summary>
    /// Static, so the same options instance and its cached metadata serve every call.
    /// </summary>
    private static readonly JsonSerializerOptions JsonSettings = new(JsonSerializerDefaults.General)
    {
        Converters = { new ResourceConverter()}
    };

    private readonly IFileSystem _fileSystem;

    public InsomniaDeserializer(IFileSystem fileSystem)
    {
        _fileSystem = fileSystem;
    }

    internal async Task<InsomniaImport?> DeserializeImport(string filePath)
    {
        await using var fs = _fileSystem.File.OpenRead(filePath);

        // Returns null when the file holds the JSON literal null.
        return await JsonSerializer.DeserializeAsync<InsomniaImport>(fs, JsonSettings);
    }
}
