/*
 * Selects a project importer by name and gives the file path to import.
 */
namespace Belvara.UI.Models.ProjectImporters;

public class ProjectImportRequest
{
  public string ImporterName { get; set; } = string.Empty;

  public string FilePath { get; set; } = string.Empty;
}
