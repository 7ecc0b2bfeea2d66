/*
 * Configures AppInfo with a unique index on Unique, so no two rows can hold the same value of
 * Unique.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Belvara.Data.Models;

namespace Belvara.Data.EntityConfiguration;

public class AppInfoEntityConfiguration : IEntityTypeConfiguration<AppInfo>
{
    public void Configure(EntityTypeBuilder<AppInfo> builder)
    {
        builder.HasIndex(x => x.Unique).IsUnique();

        // ValueGeneratedNever makes EF Core write the entity's own value on insert; the database
        // default of true only fills inserts that leave the column out.
        builder.Property(x => x.Unique).HasDefaultValue(true).ValueGeneratedNever();
    }
}
