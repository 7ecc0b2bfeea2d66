/*
 * Makes HistoryEntryDetail the parent of its Responses, each HistoryEntryResponse pointing back
 * through HistoryEntryDetailId, and applies HasBlobColumnType to OperationContent.
 */
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Belvara.Data.Models;

namespace Belvara.Data.EntityConfiguration;

public class HistoryEntryDetailEntityConfiguration : IEntityTypeConfiguration<HistoryEntryDetail>
{
    public void Configure(EntityTypeBuilder<HistoryEntryDetail> builder)
    {
        // IsRequired makes HistoryEntryDetailId non-nullable, so a response cannot be saved
        // without a detail.
        builder.HasMany(x => x.Responses)
            .WithOne(x => x.HistoryEntryDetail)
            .HasForeignKey(x => x.HistoryEntryDetailId)
            .IsRequired();

        builder.Property(x => x.OperationContent).HasBlobColumnType();
    }
}
