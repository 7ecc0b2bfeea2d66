/*
 * A template with a string id, its import stream and details as raw JSON.
 */
using Newtonsoft.Json.Linq;

namespace Belvara.UI.Models.Operations;

public class OperationTemplate
{
  public string Id { get; set; } = string.Empty;
  public Guid ImportStreamId { get; set; }
  public JRaw Details { get; set; } = null!;
}
