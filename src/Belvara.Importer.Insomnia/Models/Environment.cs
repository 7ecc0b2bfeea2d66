using System.Text.Json;
using System.Text.Json.Serialization;
using Belvara.Common.Utils;

namespace Belvara.Importer.Insomnia.Models;

/// <summary>
/// An environment resource; Data holds its variables as one JSON object.
/// </summary>
internal class Environment : Resource
{
  [JsonPropertyName("data")]
  public JsonElement Data { get; set; } = JsonUtil.EmptyObjectElement;

  [JsonPropertyName("color")]
  public string? Color { get; set; }
}
