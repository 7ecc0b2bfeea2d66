/*
 * Configures AuthState with a unique index over ProjectId, EnvironmentId and AuthConfigId, so each
 * combination of the three is stored at most once.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Belvara.Data.Models;

namespace Belvara.Data.EntityConfiguration;

public class AuthStateEntityConfiguration : IEntityTypeConfiguration<AuthState>
{
    public void Configure(EntityTypeBuilder<AuthState> builder)
    {
        builder.HasIndex(x => new {x.ProjectId, x.EnvironmentId, x.AuthConfigId}).IsUnique();
    }
}
