using Belvara.Importer.Postman.Models;
using System.Text.Json;
using System.Text.Json.Serialization;

#nullable enable

namespace Belvara.Importer.Postman.Converters;

/// <summary>
/// Maps variable type names to VariableType values; names outside the schema, such as "default"
/// or "secret", read as Any so they do not fail the import.
/// </summary>
internal class VariableTypeConverter : JsonConverter<VariableType>
{
    public override bool CanConvert(Type t) => t == typeof(VariableType);

    public override VariableType Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) =>
        reader.GetString() switch
        {
            "boolean" => VariableType.Boolean,
            "number" => VariableType.Number,
            "string" => VariableType.String,
            _ => VariableType.Any,
        };

    public override void Write(Utf8JsonWriter writer, VariableType value, JsonSerializerOptions options) =>
        JsonSerializer.Serialize(writer, value.ToString().ToLowerInvariant(), options);
}
