using System.Text.Json.Serialization;
#nullable enable

namespace Belvara.Importer.Postman.Models;

/// <summary>
/// Auth settings of a collection, folder or request; only the list named by Type is read.
/// </summary>
internal class Auth
{
    [JsonPropertyName("type")]
    public AuthType Type { get; set; }

    [JsonPropertyName("apikey")]
    public List<AuthElement>? ApiKey { get; set; }

    [JsonPropertyName("basic")]
    public List<AuthElement>? Basic { get; set; }

    [JsonPropertyName("bearer")]
    public List<AuthElement>? Bearer { get; set; }

    [JsonPropertyName("oauth2")]
    public List<AuthElement>? Oauth2 { get; set; }
}
