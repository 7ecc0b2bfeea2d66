/*
 * Reads a value that is either one string or an array of strings into a Host holding one of the
 * two, and writes back whichever is set. For example, "a" fills String, and ["a", "b"] fills
 * StringArray with two entries. Any other token throws on read.
 */
using Belvara.Importer.Postman.Models;
using System.Text.Json;
using System.Text.Json.Serialization;

#nullable enable

namespace Belvara.Importer.Postman.Converters;

/// <summary>
/// Reads a value given as one string or as a list of strings.
/// </summary>
internal class HostConverter : JsonConverter<Host>
{
    public override bool CanConvert(Type t) => t == typeof(Host);

    public override Host Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        switch (reader.TokenType)
        {
            case JsonTokenType.String:
                return new Host { String = reader.GetString()! };
            case JsonTokenType.StartArray:
                return new Host { StringArray = JsonSerializer.Deserialize<List<string>>(ref reader, options) };
        }

        throw new InvalidOperationException("Cannot unmarshal type Host");
    }

    public override void Write(Utf8JsonWriter writer, Host value, JsonSerializerOptions options)
    {
        if (value.String != null)
        {
            JsonSerializer.Serialize(writer, value.String, options);
            return;
        }
        // Checked after String, so a value with both set writes only the string; with neither set,
        // writing throws.
        if (value.StringArray != null)
        {
            JsonSerializer.Serialize(writer, value.StringArray, options);
            return;
        }
        throw new InvalidOperationException("Cannot marshal type Host");
    }
}
