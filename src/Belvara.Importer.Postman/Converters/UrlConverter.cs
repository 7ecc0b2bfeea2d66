/*
 * Converts a URL between JSON and the Url union, which holds either the raw string or a UrlClass
 * read from an object. Write emits the form that is set, checking String first.
 */
using Belvara.Importer.Postman.Models;
using System.Text.Json;
using System.Text.Json.Serialization;

#nullable enable

namespace Belvara.Importer.Postman.Converters;

/// <summary>
/// Reads a URL given as a raw string or as an object of its parts.
/// </summary>
internal class UrlConverter : JsonConverter<Url>
{
    public override bool CanConvert(Type t) => t == typeof(Url);

    public override Url Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        switch (reader.TokenType)
        {
            case JsonTokenType.String:
                return new Url { String = reader.GetString()! };
            case JsonTokenType.StartObject:
                return new Url { UrlClass = JsonSerializer.Deserialize<UrlClass>(ref reader, options) };
        }

        // This converter has no case for JSON null, so every token other than a string or an
        // object start throws here.
        throw new InvalidOperationException("Cannot unmarshal type Url");
    }

    public override void Write(Utf8JsonWriter writer, Url value, JsonSerializerOptions options)
    {
        if (value.String != null)
        {
            JsonSerializer.Serialize(writer, value.String, options);
            return;
        }
        if (value.UrlClass != null)
        {
            JsonSerializer.Serialize(writer, value.UrlClass, options);
            return;
        }
        // Write needs one of the two members set, and throws rather than emitting null.
        throw new InvalidOperationException("Cannot marshal type Url");
    }
}
