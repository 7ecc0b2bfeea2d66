using System.Text.Json.Serialization;
#nullable enable

namespace Belvara.Importer.Postman.Models;

/// <summary>
/// A saved example response of a request.
/// </summary>
internal class ResponseClass
{
    [JsonPropertyName("header")]
    public Headers? Header { get; set; }

    [JsonPropertyName("responseTime")]
    public ResponseTime? ResponseTime { get; set; }
}
