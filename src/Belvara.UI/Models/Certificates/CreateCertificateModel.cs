/*
 * Input for creating a certificate; the same fields as Certificate without the id.
 */
using Newtonsoft.Json.Linq;

namespace Belvara.UI.Models.Certificates;

public class CreateCertificateModel
{
  public string Name { get; set; } = string.Empty;
  public string Type { get; set; } = string.Empty;
  public JRaw? Options { get; set; }
}
