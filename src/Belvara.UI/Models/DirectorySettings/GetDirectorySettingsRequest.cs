/*
 * Asks for the settings of a directory path, optionally for one environment.
 */
namespace Belvara.UI.Models.DirectorySettings;

public class GetDirectorySettingsRequest
{
  public string Path { get; set; } = string.Empty;
  public Guid? EnvironmentId { get; set; }
}
