/*
 * Tells Entity Framework Core to use ProjectId as the primary key of ActiveEnvironment, so each
 * project ID has at most one row.
 */
using Belvara.Data.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Belvara.Data.EntityConfiguration;

public class ActiveEnvironmentEntityConfiguration : IEntityTypeConfiguration<ActiveEnvironment>
{
    public void Configure(EntityTypeBuilder<ActiveEnvironment> builder)
    {
        builder.HasKey(ae => ae.ProjectId);
    }
}
