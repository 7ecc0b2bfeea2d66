/*
 * Abstract base for tree nodes: name, full path, project-relative path with and without extension,
 * and a type string.
 */
namespace Belvara.UI.Models.Operations;

public abstract class OperationTreeNode
{
  public string Name { get; set; } = string.Empty;

  public string Path { get; set; } = string.Empty;

  public string ProjectRelativePath { get; set; } = string.Empty;

  public string ProjectRelativePathWithoutExtension { get; set; } = string.Empty;

  public string Type { get; set; } = string.Empty;
}
