/*
 * Makes Name the primary key of WindowInformation, so each window name maps to one stored row and
 * saving a second row with the same name fails.
 */
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Belvara.Data.Models;

namespace Belvara.Data.EntityConfiguration;

public class WindowInformationEntityConfiguration : IEntityTypeConfiguration<WindowInformation>
{
    public void Configure(EntityTypeBuilder<WindowInformation> builder)
    {
        builder.HasKey(ae => ae.Name);
    }
}
