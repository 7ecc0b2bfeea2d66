/*
 * Builds the application's well-known paths from operating-system special folders. Configuration
 * files live under ApplicationData/Belvara, and data lives under LocalApplicationData/Belvara. The
 * base folders are virtual so a subclass can redirect them, and the static Provider can be
 * replaced as a whole.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;
using Belvara.Common.Utils;
using Belvara.Data.Api.FileSystem;

namespace Belvara.Data.FileSystem;

public class PathProvider : IPathProvider
{
  /// <summary>
  /// Group 1 is a leading "~", and group 2 is either the end of the string or a slash or backslash
  /// with the rest of the path. "~user" therefore does not match.
  /// </summary>
  private static readonly Regex HomeDirectoryRegex = new("^(~)($|(\\\\|/).*$)", RegexOptions.Compiled);

  private static char[]? _invalidFileNameChars;

  public static PathProvider Provider { get; set; } = new();

  public string GlobalDbFile => Path.Join(ConfigurationDir, "belvara.db");
  public string LogFile => Path.Join(ConfigurationDir, "belvara.log");
  public string ConfigFile => Path.Join(ConfigurationDir, "belvara.config.json");
  public string UpdatesDir => Path.Join(ConfigurationDir, "updates");

  /// <summary>
  /// This folder is nested inside CloneRepositoryDir, giving
  /// ConfigurationDir/example-project/example-project.
  /// </summary>
  public string ExampleProjectDir => Path.Join(CloneRepositoryDir, "example-project");
  public string CloneRepositoryDir => Path.Join(ConfigurationDir, "example-project");

  public string ConfigurationDir => Path.Join(ApplicationData, "Belvara");
  public string DataDir => Path.Join(LocalApplicationData, "Belvara");

  public string OldMacosConfigurationDir => Path.Join(UserHome, ".config", "Belvara");
  public string OldMacosDataDir => Path.Join(UserHome, ".local", "share", "Belvara");

  protected virtual string ApplicationData =>
    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create);

  protected virtual string LocalApplicationData =>
    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);

  /// <summary>
  /// DoNotVerify returns the path even when the folder does not exist, while the two folders above
  /// use Create.
  /// </summary>
  protected virtual string UserHome => Environment.GetFolderPath(Environment.SpecialFolder.UserProfile,
    Environment.SpecialFolderOption.DoNotVerify);

  [return: NotNullIfNotNull(nameof(path))]
  public string? ExpandPath(string? path)
  {
    if (string.IsNullOrEmpty(path))
    {
      return path;
    }

    // Only the "~" is replaced, so with UserHome "H" the path "~/docs" becomes "H/docs".
    // Environment variables are expanded after that.
    path = HomeDirectoryRegex.Replace(path, r => UserHome + r.Groups[2]);
    return EnvironmentUtils.ExpandEnvironmentVariables(path);
  }

  [return: NotNullIfNotNull(nameof(fileName))]
  public string? ReplaceInvalidFileNameCharacters(string? fileName, char replacement = '_')
  {
    if (string.IsNullOrEmpty(fileName))
    {
      return fileName;
    }

    // The combined set of invalid characters is built once and cached in a static field.
    _invalidFileNameChars ??= Path.GetInvalidPathChars().Concat(Path.GetInvalidFileNameChars())
      .Distinct()
      .ToArray();
    // Removing empty entries makes a run of invalid characters collapse into one replacement and
    // drops leading and trailing ones. For example, "a//b/" becomes "a_b", and a name made only of
    // invalid characters becomes an empty string.
    var segments = fileName.Split(_invalidFileNameChars, StringSplitOptions.RemoveEmptyEntries);
    return string.Join(replacement, segments);
  }
}
