/*
 * Converts a response time between JSON and the ResponseTime union, whose String or Double member
 * holds the value read from a string or number token.
 */
using Belvara.Importer.Postman.Models;
using System.Text.Json;
using System.Text.Json.Serialization;

#nullable enable

namespace Belvara.Importer.Postman.Converters;

/// <summary>
/// Reads a response time given as a number, a string or JSON null.
/// </summary>
internal class ResponseTimeConverter : JsonConverter<ResponseTime>
{
    public override bool CanConvert(Type t) => t == typeof(ResponseTime);

    public override ResponseTime Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        switch (reader.TokenType)
        {
            case JsonTokenType.Null:
                return default;
            case JsonTokenType.Number:
                return new ResponseTime { Double = reader.GetDouble() };
            case JsonTokenType.String:
                return new ResponseTime { String = reader.GetString()! };
        }

        // Any other token, such as an object, array or boolean, ends the read with
        // InvalidOperationException.
        throw new InvalidOperationException("Cannot unmarshal type ResponseTime");
    }

    public override void Write(Utf8JsonWriter writer, ResponseTime value, JsonSerializerOptions options)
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
        // Reaching here requires Double to be set. If String and Double are both null while IsNull
        // is false, .Value throws InvalidOperationException.
        writer.WriteNumberValue(value.Double!.Value);
    }
}
