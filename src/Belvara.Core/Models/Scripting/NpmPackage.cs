/*
 * Maps the name, main, module, types and typings fields of an npm package manifest by their JSON
 * names. Main falls back to index.js when the field is absent, and Path is excluded from JSON.
 */
using System.Text.Json.Serialization;
using Belvara.Data.Api.Models;

namespace Belvara.Core.Models.Scripting;

internal class NpmPackage : IFileNode
{
    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    [JsonPropertyName("main")]
    public string Main { get; set; } = "index.js";

    [JsonPropertyName("module")]
    public string? Module { get; set; }

    [JsonPropertyName("types")]
    public string? Types { get; set; }

    [JsonPropertyName("typings")]
    public string? Typings { get; set; }

    [JsonIgnore]
    public string Path { get; set; } = string.Empty;
}
