using System.Text.Json.Serialization;

namespace Belvara.Importer.Insomnia.Models;

/// <summary>
/// Common part of every entry in the export's resource list; the converter picks the subclass from
/// the "_type" tag.
/// </summary>
internal class Resource
{
  [JsonPropertyName("_id")]
  public string Id { get; set; } = string.Empty;

  [JsonPropertyName("parentId")]
  public string ParentId { get; set; } = string.Empty;

  [JsonPropertyName("name")]
  public string Name { get; set; } = string.Empty;
}
