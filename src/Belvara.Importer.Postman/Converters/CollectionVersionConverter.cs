/*
 * Reads and writes CollectionVersion, which appears in JSON either as a plain string or as an
 * object. Read picks the shape from the current token and fills one field, and Write serializes
 * whichever field is set.
 */
using Belvara.Importer.Postman.Models;
using System.Text.Json;
using System.Text.Json.Serialization;

#nullable enable

namespace Belvara.Importer.Postman.Converters;

internal class CollectionVersionConverter : JsonConverter<CollectionVersion>
{
    public override bool CanConvert(Type t) => t == typeof(CollectionVersion);

    public override CollectionVersion Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        switch (reader.TokenType)
        {
            case JsonTokenType.StartObject:
                // Deserialize consumes the whole object, which leaves the reader on the closing
                // brace as a converter must.
                var collectionVersionClass = JsonSerializer.Deserialize<CollectionVersionClass>(ref reader, options);
                return new CollectionVersion { CollectionVersionClass = collectionVersionClass };
            case JsonTokenType.String:
                var stringValue = reader.GetString()!;
                return new CollectionVersion { String = stringValue };
        }

        // Reached for numbers, booleans, arrays and any other token shape.
        throw new InvalidOperationException("Cannot unmarshal type CollectionVersion");
    }

    public override void Write(Utf8JsonWriter writer, CollectionVersion value, JsonSerializerOptions options)
    {
        // String is checked first, so it wins when both fields are set, and the call throws when
        // neither is set.
        if (value.String != null)
        {
            JsonSerializer.Serialize(writer, value.String, options);
            return;
        }
        if (value.CollectionVersionClass != null)
        {
            JsonSerializer.Serialize(writer, value.CollectionVersionClass, options);
            return;
        }
        throw new InvalidOperationException("Cannot marshal type CollectionVersion");
    }
}
