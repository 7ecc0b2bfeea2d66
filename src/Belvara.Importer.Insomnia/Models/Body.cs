using System.Text.Json.Serialization;

namespace Belvara.Importer.Insomnia.Models;

/// <summary>
/// A REST request body; the MIME type decides whether Text, FileName or Params holds it.
/// </summary>
internal class Body
{
  [JsonPropertyName("mimeType")]
  public string? MimeType { get; set; }

  [JsonPropertyName("text")]
  public string? Text { get; set; }

  [JsonPropertyName("fileName")]
  public string? FileName { get; set; }

  [JsonPropertyName("params")]
  public List<Param> Params { get; set; } = [];
}

/// <summary>
/// A multipart or URL-encoded form entry; type "file" marks a file part.
/// </summary>
internal class Param
{
  [JsonPropertyName("name")]
  public string Name { get; set; } = string.Empty;

  [JsonPropertyName("value")]
  public string? Value { get; set; }

  [JsonPropertyName("type")]
  public string? Type { get; set; }

  [JsonPropertyName("fileName")]
  public string? FileName { get; set; }
}
