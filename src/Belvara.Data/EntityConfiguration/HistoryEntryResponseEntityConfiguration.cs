/*
 * Applies HasBlobColumnType to Content; the link to HistoryEntryDetail is configured in
 * HistoryEntryDetailEntityConfiguration, from the detail's side.
 */
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Belvara.Data.Models;

namespace Belvara.Data.EntityConfiguration;

public class HistoryEntryResponseEntityConfiguration : IEntityTypeConfiguration<HistoryEntryResponse>
{
    public void Configure(EntityTypeBuilder<HistoryEntryResponse> builder)
    {
        builder.Property(x => x.Content).HasBlobColumnType();
    }
}
