/*
 * Request body read from JSON. Mode decides which of the other fields OperationResolver reads when
 * it builds the request content.
 */
using System.Text.Json.Serialization;

namespace Belvara.Importer.Postman.Models;

internal class Body
{
    [JsonPropertyName("disabled")]
    public bool? Disabled { get; set; }

    [JsonPropertyName("file")]
    public File File { get; set; }

    [JsonPropertyName("formdata")]
    public List<FormParameter> Formdata { get; set; }

    [JsonPropertyName("graphql")]
    public Dictionary<string, object> Graphql { get; set; }

    /// <summary>
    /// Nullable, so a missing mode gives a request with no content, and a GraphQL mode drops the
    /// whole request.
    /// </summary>
    [JsonPropertyName("mode")]
    public Mode? Mode { get; set; }

    [JsonPropertyName("options")]
    public BodyOptions Options { get; set; }

    [JsonPropertyName("raw")]
    public string Raw { get; set; }

    [JsonPropertyName("urlencoded")]
    public List<UrlEncodedParameter> Urlencoded { get; set; }
}
