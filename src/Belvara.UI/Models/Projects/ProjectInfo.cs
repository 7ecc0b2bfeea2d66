/*
 * A project's path and name; Directory is derived from Path on every read and is empty when
 * GetDirectoryName returns null, as it does for a root path.
 */
namespace Belvara.UI.Models.Projects;

public class ProjectInfo
{
  public string Path { get; set; } = string.Empty;
  public string Name { get; set; } = string.Empty;
  public string Directory => System.IO.Path.GetDirectoryName(this.Path) ?? string.Empty;
}
