/*
 * Configures UserEnvironment so each pair of ProjectId and EnvironmentId has at most one row, and
 * Content is persisted through HasJsonConversion.
 */
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Belvara.Data.Models;

namespace Belvara.Data.EntityConfiguration;

public class UserEnvironmentEntityConfiguration : IEntityTypeConfiguration<UserEnvironment>
{
    public void Configure(EntityTypeBuilder<UserEnvironment> builder)
    {
        builder
            .HasIndex(ue => new {ue.ProjectId, ue.EnvironmentId})
            .IsUnique();

        builder.Property(x => x.Content).HasJsonConversion();
    }
}
