/*
 * Proxy settings for a request. Every member is nullable so that missing keys stay null, and the
 * port is a 64-bit integer rather than text.
 */
using System.Text.Json.Serialization;
#nullable enable

namespace Belvara.Importer.Postman.Models;

internal class ProxyConfig
{
    [JsonPropertyName("disabled")]
    public bool? Disabled { get; set; }

    [JsonPropertyName("host")]
    public string? Host { get; set; }

    [JsonPropertyName("match")]
    public string? Match { get; set; }

    [JsonPropertyName("port")]
    public long? Port { get; set; }

    [JsonPropertyName("tunnel")]
    public bool? Tunnel { get; set; }
}
