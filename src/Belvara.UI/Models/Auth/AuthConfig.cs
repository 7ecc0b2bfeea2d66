/*
 * Stored auth configuration: id, name, provider name and provider-specific options as raw JSON.
 */
using Newtonsoft.Json.Linq;

namespace Belvara.UI.Models.Auth;

public class AuthConfig
{
  public Guid Id { get; set; }
  public string Name { get; set; } = string.Empty;
  public string ProviderName { get; set; } = string.Empty;
  public JRaw? Options { get; set; }
}
