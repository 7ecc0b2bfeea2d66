/*
 * Top-level shape of an import file: its format number and the flat list of resources.
 */
using System.Text.Json.Serialization;

namespace Belvara.Importer.Insomnia.Models;

internal class InsomniaImport
{
  [JsonPropertyName("__export_format")]
  public int? ExportFormat { get; set; }

  [JsonPropertyName("resources")]
  public List<Resource> Resources { get; set; } = [];
}
