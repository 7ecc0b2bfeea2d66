using System.Text.Json.Serialization;
#nullable enable

namespace Belvara.Importer.Postman.Models;

/// <summary>
/// Client certificate settings of a request.
/// </summary>
internal class Certificate
{
    [JsonPropertyName("cert")]
    public Cert? Cert { get; set; }

    [JsonPropertyName("key")]
    public Key? Key { get; set; }
}
