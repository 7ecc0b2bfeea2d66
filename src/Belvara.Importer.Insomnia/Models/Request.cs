/*
 * Deserialization shape for an imported REST request resource, holding its URL, method, body,
 * authentication, query and path parameters and headers.
 */
using System.Text.Json.Serialization;

namespace Belvara.Importer.Insomnia.Models;

internal class Request : Resource
{
  internal const string Type = "request";

  [JsonPropertyName("url")]
  public string? Url { get; set; }

  [JsonPropertyName("method")]
  public string? Method { get; set; }

  [JsonPropertyName("body")]
  public Body? Body { get; set; }

  [JsonPropertyName("authentication")]
  public Authentication? Authentication { get; set; }

  /// <summary>
  /// These three lists default to empty when the JSON omits them.
  /// </summary>
  [JsonPropertyName("parameters")]
  public List<QueryParam> Parameters { get; set; } = [];

  [JsonPropertyName("pathParameters")]
  public List<PathParam> PathParameters { get; set; } = [];

  [JsonPropertyName("headers")]
  public List<Header> Headers { get; set; } = [];
}
