/*
 * Converts a source value between JSON and the Src union: a string token fills String, an array
 * fills AnythingArray, and Write emits whichever one is set.
 */
using Belvara.Importer.Postman.Models;
using System.Text.Json;
using System.Text.Json.Serialization;

#nullable enable

namespace Belvara.Importer.Postman.Converters;

/// <summary>
/// Reads a source given as a string, an array or JSON null.
/// </summary>
internal class SrcConverter : JsonConverter<Src>
{
    public override bool CanConvert(Type t) => t == typeof(Src);

    public override Src Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        switch (reader.TokenType)
        {
            case JsonTokenType.Null:
                return default;
            case JsonTokenType.String:
                return new Src { String = reader.GetString()! };
            case JsonTokenType.StartArray:
                // Deserializing through the reader consumes the whole array up to its closing
                // bracket. Each item is read as object, which System.Text.Json returns as a
                // JsonElement.
                return new Src { AnythingArray = JsonSerializer.Deserialize<List<object>>(ref reader, options) };
        }

        throw new InvalidOperationException("Cannot unmarshal type Src");
    }

    public override void Write(Utf8JsonWriter writer, Src value, JsonSerializerOptions options)
    {
        if (value.IsNull)
        {
            writer.WriteNullValue();
            return;
        }
        if (value.String != null)
        {
            JsonSerializer.Serialize(writer, value.String, options);
            return;
        }
        // With neither null nor a string, the array is written. A null array serializes as JSON
        // null.
        JsonSerializer.Serialize(writer, value.AnythingArray, options);
    }
}
