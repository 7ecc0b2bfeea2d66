using System.Text.Json.Serialization;

namespace Belvara.Importer.Insomnia.Models;

/// <summary>
/// A ":name" placeholder of the request URL and its value.
/// </summary>
internal class PathParam
{
  [JsonPropertyName("name")]
  public string Name { get; set; } = string.Empty;

  [JsonPropertyName("value")]
  public string? Value { get; set; }
}
