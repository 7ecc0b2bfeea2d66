/*
 * Holds a description object's content text and its type string, both optional.
 */
using System.Text.Json.Serialization;
#nullable enable

namespace Belvara.Importer.Postman.Models;

internal class Description
{
    [JsonPropertyName("content")]
    public string? Content { get; set; }

    [JsonPropertyName("type")]
    public string? Type { get; set; }
}
