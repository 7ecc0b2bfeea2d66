/*
 * An untyped import stream definition: a generated id, a name, an importer name, settings for
 * creating missing operations, and options serialized under the JSON name "options".
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using Belvara.Data.Api.Models;

namespace Belvara.Data.Models;

public class ImportStream : IImportStream
{
    public Guid Id { get; set; } = Guid.NewGuid();

    public string Name { get; set; } = string.Empty;
    public string ImporterName { get; set; } = string.Empty;

    public bool CreateMissingOperations { get; set; }

    /// <summary>
    /// Both directory strings are nullable and stay null unless assigned.
    /// </summary>
    public string? CreateMissingOperationsDirectory { get; set; }

    public string? TrimOperationsDirectoryPrefix { get; set; }

    [JsonPropertyName("options")]
    public virtual object RawOptions { get; set; } = new();
}
