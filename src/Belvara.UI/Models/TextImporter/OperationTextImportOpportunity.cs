/*
 * Text paired with the names of the importers listed for it.
 */
namespace Belvara.UI.Models.TextImporter;

public class OperationTextImportOpportunity
{
  public IReadOnlyCollection<string> Importers { get; set; } = [];

  public string Text { get; set; } = string.Empty;
}
