using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Microsoft.EntityFrameworkCore;

public static class EntityConfigurationExtensions
{
    /// <summary>
    /// Stores the string with BLOB affinity in SQLite instead of TEXT.
    /// </summary>
    public static PropertyBuilder<string> HasBlobColumnType(this PropertyBuilder<string> propertyBuilder)
    {
        return propertyBuilder.HasColumnType("BLOB");
    }
}
