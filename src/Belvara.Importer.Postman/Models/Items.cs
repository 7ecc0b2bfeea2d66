/*
 * A flat JSON shape for a collection entry that carries the fields of folders and requests at
 * once. ToItemUnion decides which kind the entry is and copies the relevant fields into a Folder
 * or an Item.
 */
using System.Text.Json.Serialization;
#nullable enable

namespace Belvara.Importer.Postman.Models;

internal class Items
{
    [JsonPropertyName("auth")]
    public Auth? Auth { get; set; }

    [JsonPropertyName("description")]
    public DescriptionUnion? Description { get; set; }

    [JsonPropertyName("event")]
    public List<Event>? Event { get; set; }

    [JsonPropertyName("id")]
    public string? Id { get; set; }

    [JsonPropertyName("item")]
    public List<ItemUnion>? Item { get; set; }

    [JsonPropertyName("name")]
    public string? Name { get; set; }

    [JsonPropertyName("request")]
    public RequestUnion? Request { get; set; }

    [JsonPropertyName("response")]
    public List<Response>? Response { get; set; }

    [JsonPropertyName("variable")]
    public List<Variable>? Variable { get; set; }

    [JsonPropertyName("protocolProfileBehavior")]
    public ItemOptions? Options { get; set; }

    /// <summary>
    /// Whether a request is present decides the kind. When Request is null, the result is a Folder
    /// that keeps the name, the child items, the description, the auth, the variables and the
    /// events, and it drops Id, Response and Options.
    /// </summary>
    public ItemUnion ToItemUnion()
    {
        if (Request == null)
        {
            return new Folder
            {
                Name = Name,
                Item = Item,
                Description = Description,
                Auth = Auth,
                Variable = Variable,
                Event = Event
            };
        }

        // Request is known to be non-null here, so Value cannot throw. This branch copies Id,
        // Response and Options but not Auth or the child Item list.
        return new Item
        {
            Id = Id,
            Name = Name,
            Description = Description,
            Variable = Variable,
            Event = Event,
            Request = Request.Value,
            Response = Response,
            Options = Options
        };
    }
}
