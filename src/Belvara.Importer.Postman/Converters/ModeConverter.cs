/*
 * Translates body mode names read from a JSON string into Mode values, and writes them back as the
 * lowercased member name. Each listed name is the lowercase of its member, e.g. Mode.Formdata and
 * "formdata", so reading and writing round-trip.
 */
using Belvara.Importer.Postman.Models;
using System.Text.Json;
using System.Text.Json.Serialization;

#nullable enable

namespace Belvara.Importer.Postman.Converters;

/// <summary>
/// Maps body mode names to Mode values and back; an unknown name throws.
/// </summary>
internal class ModeConverter : JsonConverter<Mode>
{
    public override bool CanConvert(Type t) => t == typeof(Mode);

    /// <summary>
    /// A JSON null gives a null name, which also falls to the throwing arm.
    /// </summary>
    public override Mode Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) =>
        reader.GetString() switch
        {
            "file" => Mode.File,
            "formdata" => Mode.Formdata,
            "graphql" => Mode.Graphql,
            "raw" => Mode.Raw,
            "urlencoded" => Mode.Urlencoded,
            var v => throw new InvalidOperationException($"Unrecognized body mode {v}"),
        };

    public override void Write(Utf8JsonWriter writer, Mode value, JsonSerializerOptions options) =>
        JsonSerializer.Serialize(writer, value.ToString().ToLowerInvariant(), options);
}
