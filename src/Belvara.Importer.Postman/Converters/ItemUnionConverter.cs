using Belvara.Importer.Postman.Models;
using System.Text.Json;
using System.Text.Json.Serialization;

#nullable enable

namespace Belvara.Importer.Postman.Converters;

/// <summary>
/// Reads an entry of an item list in its flat shape, then turns it into a folder or a request item.
/// </summary>
internal class ItemUnionConverter : JsonConverter<ItemUnion>
{
    public override bool CanConvert(Type t) => t == typeof(ItemUnion);

    public override ItemUnion Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        var items = JsonSerializer.Deserialize<Items>(ref reader, options)
            ?? throw new InvalidOperationException("Cannot unmarshal type ItemUnion");
        return items.ToItemUnion();
    }

    public override void Write(Utf8JsonWriter writer, ItemUnion value, JsonSerializerOptions options)
    {
        if (value.Item != null)
        {
            JsonSerializer.Serialize(writer, value.Item, options);
            return;
        }
        if (value.Folder != null)
        {
            JsonSerializer.Serialize(writer, value.Folder, options);
            return;
        }
        throw new InvalidOperationException("Cannot marshal type ItemUnion");
    }
}
