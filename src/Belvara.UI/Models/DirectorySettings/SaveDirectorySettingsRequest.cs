/*
 * Saves a settings entry for the given directory path; the entry may be null.
 */
namespace Belvara.UI.Models.DirectorySettings;

public class SaveDirectorySettingsRequest
{
  public string Path { get; set; } = string.Empty;
  public DirectorySettingsEntry? DirectorySettings { get; set; }
}
