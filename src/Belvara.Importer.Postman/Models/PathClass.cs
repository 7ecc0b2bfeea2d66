/*
 * Holds a path entry given as an object with type and value strings.
 */
using System.Text.Json.Serialization;
#nullable enable

namespace Belvara.Importer.Postman.Models;

internal class PathClass
{
    [JsonPropertyName("type")]
    public string? Type { get; set; }

    [JsonPropertyName("value")]
    public string? Value { get; set; }
}
