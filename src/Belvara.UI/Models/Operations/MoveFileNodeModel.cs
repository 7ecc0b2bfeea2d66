/*
 * Old and new paths for moving a node of the file tree.
 */
namespace Belvara.UI.Models.Operations;

public class MoveFileNodeModel
{
  public string OldPath { get; set; } = string.Empty;

  public string NewPath { get; set; } = string.Empty;
}
