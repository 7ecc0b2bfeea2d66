using System.Text.Json.Serialization;
#nullable enable

namespace Belvara.Importer.Postman.Models;

/// <summary>
/// A form-data entry; type "file" marks a file part whose path is in Src.
/// </summary>
internal class FormParameter
{
    [JsonPropertyName("key")]
    public string Key { get; set; } = string.Empty;

    [JsonPropertyName("value")]
    public string? Value { get; set; }

    [JsonPropertyName("type")]
    public string? Type { get; set; }

    [JsonPropertyName("contentType")]
    public string? ContentType { get; set; }

    [JsonPropertyName("src")]
    public Src? Src { get; set; }
}
