/*
 * Several absolute paths to express relative to one base path.
 */
namespace Belvara.UI.Models.Path;

public class RelativePathsModel
{
  public string RelativeTo { get; set; } = string.Empty;
  public string[] AbsolutePaths { get; set; } = [];
}
