/*
 * Maps response headers onto Headers. A JSON null gives the type's default value, a string fills
 * String, and an array fills AnythingArray. Writing reverses this, checking IsNull, then String,
 * and otherwise writing the array.
 */
using Belvara.Importer.Postman.Models;
using System.Text.Json;
using System.Text.Json.Serialization;

#nullable enable

namespace Belvara.Importer.Postman.Converters;

/// <summary>
/// Reads response headers given as a list of entries, one raw string or JSON null.
/// </summary>
internal class HeadersConverter : JsonConverter<Headers>
{
    public override bool CanConvert(Type t) => t == typeof(Headers);

    public override Headers Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        switch (reader.TokenType)
        {
            // Null is accepted here, while any token other than null, a string or an array start
            // throws below.
            case JsonTokenType.Null:
                return default;
            case JsonTokenType.String:
                return new Headers { String = reader.GetString()! };
            case JsonTokenType.StartArray:
                // Elements are read as HeaderElement, so one list can mix raw strings and header
                // objects.
                return new Headers { AnythingArray = JsonSerializer.Deserialize<List<HeaderElement>>(ref reader, options) };
        }

        throw new InvalidOperationException("Cannot unmarshal type Headers");
    }

    public override void Write(Utf8JsonWriter writer, Headers value, JsonSerializerOptions options)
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
        // Reached when the value is neither null nor a string; the array is written as it stands.
        JsonSerializer.Serialize(writer, value.AnythingArray, options);
    }
}
