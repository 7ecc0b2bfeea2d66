/*
 * An absolute path to express relative to the RelativeTo path.
 */
namespace Belvara.UI.Models.Path;

public class RelativePathModel
{
  public string RelativeTo { get; set; } = string.Empty;
  public string AbsolutePath { get; set; } = string.Empty;
}
