/*
 * A stored certificate: id, name, type and type-specific options kept as raw JSON.
 */
using Newtonsoft.Json.Linq;

namespace Belvara.UI.Models.Certificates;

public class Certificate
{
  public Guid Id { get; set; }
  public string Name { get; set; } = string.Empty;
  public string Type { get; set; } = string.Empty;
  public JRaw? Options { get; set; }
}
