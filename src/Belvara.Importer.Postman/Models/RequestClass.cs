/*
 * Object form of a request, mapped to JSON by the property names below. Header and URL are unions
 * that accept a string or a structured form, and description accepts a string or an object.
 */
using System.Text.Json.Serialization;
#nullable enable

namespace Belvara.Importer.Postman.Models;

internal class RequestClass
{
    [JsonPropertyName("auth")]
    public Auth? Auth { get; set; }

    [JsonPropertyName("body")]
    public Body? Body { get; set; }

    [JsonPropertyName("certificate")]
    public Certificate? Certificate { get; set; }

    [JsonPropertyName("description")]
    public DescriptionUnion? Description { get; set; }

    [JsonPropertyName("header")]
    public HeaderUnion? Header { get; set; }

    [JsonPropertyName("method")]
    public string? Method { get; set; }

    [JsonPropertyName("proxy")]
    public ProxyConfig? Proxy { get; set; }

    [JsonPropertyName("url")]
    public Url? Url { get; set; }
}
