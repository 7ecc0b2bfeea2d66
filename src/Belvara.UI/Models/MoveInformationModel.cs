/*
 * Old and new location of a moved item, each given both as a full path and relative to the
 * project.
 */
namespace Belvara.UI.Models;

public class MoveInformationModel
{
  public string OldPath { get; set; } = string.Empty;

  public string OldProjectRelativePath { get; set; } = string.Empty;

  public string NewPath { get; set; } = string.Empty;

  public string NewProjectRelativePath { get; set; } = string.Empty;
}
