/*
 * Structured URL parts mapped from JSON. Host and path are unions that accept a string or a list,
 * the port is kept as text, and query and variable are lists.
 */
using System.Text.Json.Serialization;
#nullable enable

namespace Belvara.Importer.Postman.Models;

internal class UrlClass
{
    [JsonPropertyName("hash")]
    public string? Hash { get; set; }

    [JsonPropertyName("host")]
    public Host? Host { get; set; }

    [JsonPropertyName("path")]
    public UrlPath? Path { get; set; }

    [JsonPropertyName("port")]
    public string? Port { get; set; }

    [JsonPropertyName("protocol")]
    public string? Protocol { get; set; }

    [JsonPropertyName("query")]
    public List<QueryParam>? Query { get; set; }

    [JsonPropertyName("raw")]
    public string? Raw { get; set; }

    [JsonPropertyName("variable")]
    public List<Variable>? Variable { get; set; }
}
