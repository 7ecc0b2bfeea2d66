/*
 * A path to show in the file manager, flagged as a directory or a file.
 */
namespace Belvara.UI.Models.Path;

public class OpenFileManagerModel
{
  public string Path { get; set; } = string.Empty;
  public bool IsDirectory { get; set; }
}
