/*
 * Turns a request into a RequestUnion holding either a bare string or a RequestClass read from an
 * object, and writes back whichever is set, string first. Any other token, including null, throws
 * on read; a value with neither member set throws on write.
 */
using Belvara.Importer.Postman.Models;
using System.Text.Json;
using System.Text.Json.Serialization;

#nullable enable

namespace Belvara.Importer.Postman.Converters;

/// <summary>
/// Reads a request given as a bare URL string or as a full object.
/// </summary>
internal class RequestUnionConverter : JsonConverter<RequestUnion>
{
    public override bool CanConvert(Type t) => t == typeof(RequestUnion);

    public override RequestUnion Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        switch (reader.TokenType)
        {
            case JsonTokenType.String:
                // GetString on a String token does not return null, so the null-forgiving operator
                // holds.
                return new RequestUnion { String = reader.GetString()! };
            case JsonTokenType.StartObject:
                // Deserialize reads to the end of the object, leaving the reader on its closing
                // brace.
                return new RequestUnion { RequestClass = JsonSerializer.Deserialize<RequestClass>(ref reader, options) };
        }

        throw new InvalidOperationException("Cannot unmarshal type RequestUnion");
    }

    public override void Write(Utf8JsonWriter writer, RequestUnion value, JsonSerializerOptions options)
    {
        if (value.String != null)
        {
            JsonSerializer.Serialize(writer, value.String, options);
            return;
        }
        if (value.RequestClass != null)
        {
            JsonSerializer.Serialize(writer, value.RequestClass, options);
            return;
        }
        throw new InvalidOperationException("Cannot marshal type RequestUnion");
    }
}
