/*
 * Configures CacheItem with a unique composite index on Key, Type and ProjectId, so a key may
 * repeat across types or projects but not within one pair.
 */
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Belvara.Data.Models;

namespace Belvara.Data.EntityConfiguration;

public class CacheItemEntityConfiguration : IEntityTypeConfiguration<CacheItem>
{
    public void Configure(EntityTypeBuilder<CacheItem> builder)
    {
        builder.HasIndex(x => new {x.Key, x.Type, x.ProjectId}).IsUnique();
    }
}
