/*
 * Input for a new auth configuration; the same shape as AuthConfig without the id.
 */
using Newtonsoft.Json.Linq;

namespace Belvara.UI.Models.Auth;

public class CreateAuthConfigModel
{
  public string Name { get; set; } = string.Empty;
  public string ProviderName { get; set; } = string.Empty;
  public JRaw? Options { get; set; }
}
