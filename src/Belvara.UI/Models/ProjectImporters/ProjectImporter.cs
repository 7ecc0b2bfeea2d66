/*
 * Names a project importer and the file extension it accepts; both are required by the constructor
 * but stay settable.
 */
namespace Belvara.UI.Models.ProjectImporters;

public class ProjectImporter
{
  public ProjectImporter(string name, string acceptedFileExtension)
  {
    this.Name = name;
    this.AcceptedFileExtension = acceptedFileExtension;
  }

  public string Name { get; set; }

  public string AcceptedFileExtension { get; set; }
}
