/*
 * Reads and writes DescriptionUnion, which appears in JSON as a string, an object or null. Read
 * sets at most one field according to the token, and Write reverses this, turning the all-empty
 * union back into a JSON null.
 */
using Belvara.Importer.Postman.Models;
using System.Text.Json;
using System.Text.Json.Serialization;

#nullable enable

namespace Belvara.Importer.Postman.Converters;

internal class DescriptionUnionConverter : JsonConverter<DescriptionUnion>
{
    public override bool CanConvert(Type t) => t == typeof(DescriptionUnion);

    public override DescriptionUnion Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        switch (reader.TokenType)
        {
            case JsonTokenType.StartObject:
                // Deserializing consumes the whole object, so the reader ends on its closing
                // brace.
                var description = JsonSerializer.Deserialize<Description>(ref reader, options);
                return new DescriptionUnion { Description = description };
            case JsonTokenType.String:
                var stringValue = reader.GetString()!;
                return new DescriptionUnion { String = stringValue };
            case JsonTokenType.Null:
                // default leaves both fields null, IsNull reports true for that, and Write then
                // emits null again.
                return default;
        }

        throw new InvalidOperationException("Cannot unmarshal type DescriptionUnion");
    }

    public override void Write(Utf8JsonWriter writer, DescriptionUnion value, JsonSerializerOptions options)
    {
        if (value.IsNull)
        {
            writer.WriteNullValue();
            return;
        }
        // String is checked before Description, so it wins when both are set.
        if (value.String != null)
        {
            JsonSerializer.Serialize(writer, value.String, options);
            return;
        }
        if (value.Description != null)
        {
            JsonSerializer.Serialize(writer, value.Description, options);
            return;
        }
        throw new InvalidOperationException("Cannot marshal type DescriptionUnion");
    }
}
