using System.Text.Json.Serialization;
#nullable enable

namespace Belvara.Importer.Postman.Models;

/// <summary>
/// Body of mode "file": the path of the file to send.
/// </summary>
internal class File
{
    [JsonPropertyName("src")]
    public string? Src { get; set; }
}
