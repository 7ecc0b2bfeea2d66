/*
 * Auth state of one operation: provider, chosen config id and raw JSON state.
 */
using Newtonsoft.Json.Linq;

namespace Belvara.UI.Models.Auth;

public class OperationAuthState
{
  public string ProviderName { get; set; } = string.Empty;
  public Guid AuthConfigId { get; set; }
  public JRaw? State { get; set; }
}
