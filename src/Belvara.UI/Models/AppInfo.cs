/*
 * Environment and session facts for the UI: version, invalid file and path characters, OS and
 * process details, release channel and tour status. LaunchInfo and AccountInfo have setters, so
 * they can be filled after creation.
 */
using Belvara.Core.Models;
using Belvara.Data.Models;

namespace Belvara.UI.Models;

public class AppInfo
{
  public string Version { get; init; } = string.Empty;
  public IReadOnlyCollection<char> InvalidFileNameChars { get; init; } = [];
  public IReadOnlyCollection<char> InvalidPathChars { get; init; } = [];
  public string OSDescription { get; init; } = string.Empty;
  public string OSVersion { get; init; } = string.Empty;
  public string OSArch { get; init; } = string.Empty;
  public string ProcessArch { get; init; } = string.Empty;
  public string RuntimeIdentifier { get; init; } = string.Empty;
  public AppLaunchInfo? LaunchInfo { get; set; }
  public AppReleaseChannel ReleaseChannel { get; init; }
  public AccountInfo? AccountInfo { get; set; }
  public bool HasTakenTour { get; init; }
}
