/*
 * Maps a saved response of any JSON kind onto Response and fills the one member matching the
 * token: Bool, Integer or Double for primitives, String for strings, ResponseClass for objects,
 * and AnythingArray for arrays. A JSON null gives the type's default value. Writing serializes the
 * first non-null member in a fixed order.
 */
using Belvara.Importer.Postman.Models;
using System.Text.Json;
using System.Text.Json.Serialization;

#nullable enable

namespace Belvara.Importer.Postman.Converters;

/// <summary>
/// Reads a saved response in any JSON shape; whole numbers become Integer, others Double.
/// </summary>
internal class ResponseConverter : JsonConverter<Response>
{
    public override bool CanConvert(Type t) => t == typeof(Response);

    public override Response Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        switch (reader.TokenType)
        {
            case JsonTokenType.Null:
                return default;
            case JsonTokenType.True:
            case JsonTokenType.False:
                return new Response { Bool = reader.GetBoolean() };
            case JsonTokenType.Number:
                // TryGetInt64 fails on a fraction or a value outside long's range, so 42 gives
                // Integer 42, while 2.5 or 10000000000000000000 gives a Double.
                return reader.TryGetInt64(out var integer) ? new Response { Integer = integer } : new Response { Double = reader.GetDouble() };
            case JsonTokenType.String:
                return new Response { String = reader.GetString()! };
            case JsonTokenType.StartObject:
                return new Response { ResponseClass = JsonSerializer.Deserialize<ResponseClass>(ref reader, options) };
            case JsonTokenType.StartArray:
                // Elements are read as object, which System.Text.Json fills with JsonElement
                // values.
                return new Response { AnythingArray = JsonSerializer.Deserialize<List<object>>(ref reader, options) };
        }

        throw new InvalidOperationException("Cannot unmarshal type Response");
    }

    public override void Write(Utf8JsonWriter writer, Response value, JsonSerializerOptions options)
    {
        // The order is AnythingArray, Bool, Integer, Double, ResponseClass, then String; with none
        // set, content is null and JSON null is written.
        object? content = value.AnythingArray ?? value.Bool ?? value.Integer ?? value.Double ?? (object?)value.ResponseClass ?? value.String;
        JsonSerializer.Serialize(writer, content, options);
    }
}
