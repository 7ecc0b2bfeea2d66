namespace Belvara.UI.Models.Projects;

public class OpenProjectRequest
{
  public string Path { get; set; } = string.Empty;
  /// <summary>
  /// Initial flags the project opened at startup, as opposed to one the user picks later.
  /// </summary>
  public bool Initial { get; set; }
}
