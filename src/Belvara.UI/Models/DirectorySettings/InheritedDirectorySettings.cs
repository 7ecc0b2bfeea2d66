/*
 * A directory's own settings beside the ones it inherits; either may be null.
 */
namespace Belvara.UI.Models.DirectorySettings;

public class InheritedDirectorySettings
{
  public DirectorySettingsEntry? InheritedSettings { get; set; }
  public DirectorySettingsEntry? Settings { get; set; }
}
