/*
 * Input for a new environment: color, name, and separate global and user content strings.
 */
namespace Belvara.UI.Models.Environments;

public class CreateEnvironmentModel
{
  public string Color { get; set; } = string.Empty;
  public string Name { get; set; } = string.Empty;
  public string GlobalContent { get; set; } = string.Empty;
  public string UserContent { get; set; } = string.Empty;
}
