/*
 * Models one URL query parameter. Key, value and the disabled flag are all optional, so any of
 * them may be null.
 */
using System.Text.Json.Serialization;
#nullable enable

namespace Belvara.Importer.Postman.Models;

internal class QueryParam
{
    [JsonPropertyName("key")]
    public string? Key { get; set; }

    [JsonPropertyName("value")]
    public string? Value { get; set; }

    [JsonPropertyName("disabled")]
    public bool? Disabled { get; set; }
}
