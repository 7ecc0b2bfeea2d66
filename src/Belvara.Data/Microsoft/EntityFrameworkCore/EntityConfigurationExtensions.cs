/*
 * Entity-configuration helpers: one maps a string property to the BLOB column type, and the other
 * converts a JsonElement to its JSON text and back.
 */
using System.Text.Json;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Microsoft.EntityFrameworkCore;

public static class EntityConfigurationExtensions
{
    public static PropertyBuilder<string> HasBlobColumnType(this PropertyBuilder<string> propertyBuilder)
    {
        return propertyBuilder.HasColumnType("BLOB");
    }

    /// <summary>
    /// Stores the JSON element as its raw JSON text.
    /// </summary>
    public static PropertyBuilder<JsonElement> HasJsonConversion(this PropertyBuilder<JsonElement> propertyBuilder)
    {
        // Casting null to the options type picks the overload that takes JsonSerializerOptions,
        // which gives default settings in both directions.
        return propertyBuilder.HasConversion(
            v => JsonSerializer.Serialize(v, (JsonSerializerOptions?)null),
            v => JsonSerializer.Deserialize<JsonElement>(v, (JsonSerializerOptions?)null));
    }
}
