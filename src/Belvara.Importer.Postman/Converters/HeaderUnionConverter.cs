/*
 * Turns the request header field into a HeaderUnion holding either one raw header string or a list
 * of Header objects, and writes back whichever is set. A JSON null, an object or any other token
 * throws on read, and a value with neither member set throws on write.
 */
using Belvara.Importer.Postman.Models;
using System.Text.Json;
using System.Text.Json.Serialization;

#nullable enable

namespace Belvara.Importer.Postman.Converters;

/// <summary>
/// Reads request headers given as a list of header objects or as one raw string.
/// </summary>
internal class HeaderUnionConverter : JsonConverter<HeaderUnion>
{
    public override bool CanConvert(Type t) => t == typeof(HeaderUnion);

    public override HeaderUnion Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        switch (reader.TokenType)
        {
            case JsonTokenType.String:
                return new HeaderUnion { String = reader.GetString()! };
            case JsonTokenType.StartArray:
                // Each array element is read as a Header object; the serializer consumes the whole
                // array, through its closing bracket.
                return new HeaderUnion { HeaderArray = JsonSerializer.Deserialize<List<Header>>(ref reader, options) };
        }

        throw new InvalidOperationException("Cannot unmarshal type HeaderUnion");
    }

    public override void Write(Utf8JsonWriter writer, HeaderUnion value, JsonSerializerOptions options)
    {
        // With both members set, the string wins and the array is not written.
        if (value.String != null)
        {
            JsonSerializer.Serialize(writer, value.String, options);
            return;
        }
        if (value.HeaderArray != null)
        {
            JsonSerializer.Serialize(writer, value.HeaderArray, options);
            return;
        }
        throw new InvalidOperationException("Cannot marshal type HeaderUnion");
    }
}
