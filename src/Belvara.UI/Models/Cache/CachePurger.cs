/*
 * A cache purger named by its key, with whether it is on by default.
 */
namespace Belvara.UI.Models.Cache;

public class CachePurger
{
  public string Key { get; set; } = string.Empty;

  public bool EnabledByDefault { get; set; }
}
