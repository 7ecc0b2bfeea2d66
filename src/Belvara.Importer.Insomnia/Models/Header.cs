using System.Text.Json.Serialization;

namespace Belvara.Importer.Insomnia.Models;

/// <summary>
/// A request header or a gRPC metadata entry.
/// </summary>
internal class Header
{
  [JsonPropertyName("name")]
  public string? Name { get; set; }

  [JsonPropertyName("value")]
  public string? Value { get; set; }

  [JsonPropertyName("disabled")]
  public bool Disabled { get; set; }
}
