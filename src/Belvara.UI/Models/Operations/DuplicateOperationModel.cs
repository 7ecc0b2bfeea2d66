/*
 * Source and target paths for duplicating an operation.
 */
namespace Belvara.UI.Models.Operations;

public class DuplicateOperationModel
{
  public string SourcePath { get; set; } = string.Empty;

  public string TargetPath { get; set; } = string.Empty;
}
