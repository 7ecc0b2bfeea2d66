/*
 * Converts a URL path between JSON and the UrlPath union: a string token fills String, and an
 * array fills AnythingArray with PathElement items.
 */
using Belvara.Importer.Postman.Models;
using System.Text.Json;
using System.Text.Json.Serialization;

#nullable enable

namespace Belvara.Importer.Postman.Converters;

/// <summary>
/// Reads a URL path given as one string or as a list of segments.
/// </summary>
internal class UrlPathConverter : JsonConverter<UrlPath>
{
    public override bool CanConvert(Type t) => t == typeof(UrlPath);

    public override UrlPath Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        switch (reader.TokenType)
        {
            case JsonTokenType.String:
                return new UrlPath { String = reader.GetString()! };
            case JsonTokenType.StartArray:
                // The whole array is consumed from the reader, and each item is read as a
                // PathElement.
                return new UrlPath { AnythingArray = JsonSerializer.Deserialize<List<PathElement>>(ref reader, options) };
        }

        throw new InvalidOperationException("Cannot unmarshal type UrlPath");
    }

    public override void Write(Utf8JsonWriter writer, UrlPath value, JsonSerializerOptions options)
    {
        // String wins when both members are set.
        if (value.String != null)
        {
            JsonSerializer.Serialize(writer, value.String, options);
            return;
        }
        if (value.AnythingArray != null)
        {
            JsonSerializer.Serialize(writer, value.AnythingArray, options);
            return;
        }
        // Write needs String or AnythingArray set. With both null it throws rather than writing
        // null.
        throw new InvalidOperationException("Cannot marshal type UrlPath");
    }
}
