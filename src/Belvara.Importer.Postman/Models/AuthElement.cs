using System.Text.Json;
using System.Text.Json.Serialization;
#nullable enable

namespace Belvara.Importer.Postman.Models;

/// <summary>
/// One key/value setting of an auth type, e.g. "username" of basic auth.
/// </summary>
internal class AuthElement
{
    [JsonPropertyName("key")]
    public string Key { get; set; } = string.Empty;

    [JsonPropertyName("value")]
    public JsonElement? Value { get; set; }

    [JsonPropertyName("type")]
    public string? Type { get; set; }
}
