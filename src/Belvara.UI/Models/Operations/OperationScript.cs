/*
 * A script's location together with its text content.
 */
namespace Belvara.UI.Models.Operations;

public class OperationScript
{
  public string Location { get; set; } = string.Empty;
  public string Content { get; set; } = string.Empty;
}
