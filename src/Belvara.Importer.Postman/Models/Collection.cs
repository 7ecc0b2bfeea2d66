/*
 * Top-level collection model: auth, events, info, variables and the item tree that
 * OperationResolver turns into directories and operations.
 */
using System.Text.Json.Serialization;

namespace Belvara.Importer.Postman.Models;

internal class Collection
{
    [JsonPropertyName("auth")]
    public Auth Auth { get; set; }

    [JsonPropertyName("event")]
    public List<Event> Events { get; set; }

    [JsonPropertyName("info")]
    public Information Info { get; set; }

    [JsonPropertyName("item")]
    public List<ItemUnion> Items { get; set; }

    [JsonPropertyName("variable")]
    public List<Variable> Variables { get; set; }
}
