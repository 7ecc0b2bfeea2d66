/*
 * Turns one header entry into a HeaderElement holding either the raw string or a deserialized
 * Header, and writes back whichever of the two is set. Any other token, such as a number, an array
 * or null, throws on read; a value with neither member set throws on write.
 */
using Belvara.Importer.Postman.Models;
using System.Text.Json;
using System.Text.Json.Serialization;

#nullable enable

namespace Belvara.Importer.Postman.Converters;

/// <summary>
/// Reads one header entry given as a header object or as a raw string.
/// </summary>
internal class HeaderElementConverter : JsonConverter<HeaderElement>
{
    public override bool CanConvert(Type t) => t == typeof(HeaderElement);

    public override HeaderElement Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        switch (reader.TokenType)
        {
            case JsonTokenType.String:
                // GetString on a String token does not return null, so the null-forgiving operator
                // holds.
                return new HeaderElement { String = reader.GetString()! };
            case JsonTokenType.StartObject:
                // Deserialize reads through the object's closing brace, leaving the reader where a
                // converter's Read must end.
                return new HeaderElement { Header = JsonSerializer.Deserialize<Header>(ref reader, options) };
        }

        throw new InvalidOperationException("Cannot unmarshal type HeaderElement");
    }

    public override void Write(Utf8JsonWriter writer, HeaderElement value, JsonSerializerOptions options)
    {
        // String is checked first, so when both members are set only the string is written.
        if (value.String != null)
        {
            JsonSerializer.Serialize(writer, value.String, options);
            return;
        }
        if (value.Header != null)
        {
            JsonSerializer.Serialize(writer, value.Header, options);
            return;
        }
        throw new InvalidOperationException("Cannot marshal type HeaderElement");
    }
}
