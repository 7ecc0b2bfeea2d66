/*
 * Configures UserVariable so a name is unique within one project but may repeat across projects,
 * and Value is persisted through HasJsonConversion.
 */
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Belvara.Data.Models;

namespace Belvara.Data.EntityConfiguration;

public class UserVariableEntityConfiguration : IEntityTypeConfiguration<UserVariable>
{
    public void Configure(EntityTypeBuilder<UserVariable> builder)
    {
        builder
            .HasIndex(x => new {x.Name, x.ProjectId})
            .IsUnique();

        builder.Property(x => x.Value).HasJsonConversion();
    }
}
