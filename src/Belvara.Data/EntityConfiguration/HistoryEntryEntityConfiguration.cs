/*
 * Maps Operation as an owned type stored with its HistoryEntry, and gives each entry a required
 * one-to-one link to a HistoryEntryDetail keyed by HistoryEntryDetail.HistoryEntryId.
 */
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Belvara.Data.Models;

namespace Belvara.Data.EntityConfiguration;

public class HistoryEntryEntityConfiguration : IEntityTypeConfiguration<HistoryEntry>
{
    public void Configure(EntityTypeBuilder<HistoryEntry> builder)
    {
        builder.OwnsOne(x => x.Operation, op =>
        {
            // Path is ignored, so it is neither persisted nor read back from the database.
            op.Ignore(x => x.Path);
        });

        builder.HasOne(x => x.Detail)
            .WithOne(x => x.HistoryEntry)
            .HasForeignKey<HistoryEntryDetail>(x => x.HistoryEntryId)
            .IsRequired();
    }
}
