/*
 * Folder node of a collection tree, mapped to JSON by the property names below. Its item list can
 * nest further folders or requests through ItemUnion, to any depth.
 */
using System.Text.Json.Serialization;
#nullable enable

namespace Belvara.Importer.Postman.Models;

internal class Folder
{
    [JsonPropertyName("auth")]
    public Auth? Auth { get; set; }

    [JsonPropertyName("description")]
    public DescriptionUnion? Description { get; set; }

    [JsonPropertyName("event")]
    public List<Event>? Event { get; set; }

    [JsonPropertyName("item")]
    public List<ItemUnion>? Item { get; set; }

    [JsonPropertyName("name")]
    public string? Name { get; set; }

    [JsonPropertyName("variable")]
    public List<Variable>? Variable { get; set; }
}
