using Belvara.Core.TextImporter;
using Belvara.UI.Models.TextImporter;
using Riok.Mapperly.Abstractions;

namespace Belvara.UI.Mapping;

/// <summary>
/// Mapper for text importers.
/// </summary>
[Mapper]
public sealed partial class TextImporterMapper : BaseMapper
{
    /// <summary>
    /// Map to UI text import opportunity.
    /// </summary>
    /// <param name="opportunity">The opportunity to map.</param>
    /// <returns>The mapped opportunity.</returns>
    public OperationTextImportOpportunity MapToUiTextImportOpportunity(TextImportOpportunity opportunity) => new()
    {
        Importers = opportunity.Importers,
        Text = opportunity.Text
    };
}
