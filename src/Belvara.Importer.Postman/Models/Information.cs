/*
 * Collection metadata mapped from JSON. The id comes from the underscore-prefixed key _postman_id,
 * while description and version are unions that accept a string or an object.
 */
using System.Text.Json.Serialization;
#nullable enable

namespace Belvara.Importer.Postman.Models;

internal class Information
{
    [JsonPropertyName("description")]
    public DescriptionUnion? Description { get; set; }

    [JsonPropertyName("name")]
    public string? Name { get; set; }

    [JsonPropertyName("_postman_id")]
    public string? PostmanId { get; set; }

    [JsonPropertyName("schema")]
    public string? Schema { get; set; }

    [JsonPropertyName("version")]
    public CollectionVersion? Version { get; set; }
}
