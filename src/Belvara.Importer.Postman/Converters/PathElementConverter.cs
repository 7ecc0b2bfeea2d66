/*
 * Turns one URL path segment into a PathElement holding either the plain segment string or a
 * PathClass read from an object, and writes back whichever is set. Other tokens throw on read, and
 * a value with neither member set throws on write.
 */
using Belvara.Importer.Postman.Models;
using System.Text.Json;
using System.Text.Json.Serialization;

#nullable enable

namespace Belvara.Importer.Postman.Converters;

/// <summary>
/// Reads a path segment given as a string or as a typed object.
/// </summary>
internal class PathElementConverter : JsonConverter<PathElement>
{
    public override bool CanConvert(Type t) => t == typeof(PathElement);

    public override PathElement Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        switch (reader.TokenType)
        {
            case JsonTokenType.String:
                return new PathElement { String = reader.GetString()! };
            case JsonTokenType.StartObject:
                // The serializer consumes the object through its closing brace, as a converter's
                // Read must.
                return new PathElement { PathClass = JsonSerializer.Deserialize<PathClass>(ref reader, options) };
        }

        throw new InvalidOperationException("Cannot unmarshal type PathElement");
    }

    public override void Write(Utf8JsonWriter writer, PathElement value, JsonSerializerOptions options)
    {
        // String wins when both members are set, so PathClass is then not written.
        if (value.String != null)
        {
            JsonSerializer.Serialize(writer, value.String, options);
            return;
        }
        if (value.PathClass != null)
        {
            JsonSerializer.Serialize(writer, value.PathClass, options);
            return;
        }
        throw new InvalidOperationException("Cannot marshal type PathElement");
    }
}
