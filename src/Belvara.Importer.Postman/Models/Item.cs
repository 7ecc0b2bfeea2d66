/*
 * Models one collection item as read from JSON: its id and name, description, scoped variables,
 * event scripts, the request, saved responses, and the options found under the
 * protocolProfileBehavior key. Every member except Request is nullable.
 */
using System.Text.Json.Serialization;
#nullable enable

namespace Belvara.Importer.Postman.Models;

/// <summary>
/// A collection node that holds a request.
/// </summary>
internal class Item
{
    [JsonPropertyName("id")]
    public string? Id { get; set; }

    [JsonPropertyName("name")]
    public string? Name { get; set; }

    [JsonPropertyName("description")]
    public DescriptionUnion? Description { get; set; }

    [JsonPropertyName("variable")]
    public List<Variable>? Variable { get; set; }

    [JsonPropertyName("event")]
    public List<Event>? Event { get; set; }

    [JsonPropertyName("request")]
    public RequestUnion Request { get; set; }

    [JsonPropertyName("response")]
    public List<Response>? Response { get; set; }

    [JsonPropertyName("protocolProfileBehavior")]
    public ItemOptions? Options { get; set; }
}
