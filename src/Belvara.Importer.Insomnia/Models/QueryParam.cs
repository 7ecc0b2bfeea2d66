/*
 * One URL query entry; Disabled is nullable, so an absent flag stays apart from an explicit false.
 */
using System.Text.Json.Serialization;

namespace Belvara.Importer.Insomnia.Models;

internal class QueryParam
{
  [JsonPropertyName("name")]
  public string Name { get; set; } = string.Empty;

  [JsonPropertyName("value")]
  public string? Value { get; set; }

  [JsonPropertyName("disabled")]
  public bool? Disabled { get; set; }
}
