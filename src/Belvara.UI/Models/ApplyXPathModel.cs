/*
 * Request carrying an XML document and an XPath expression to apply to it.
 */
namespace Belvara.UI.Models;
public class ApplyXPathModel
{
  public string Xml { get; set; } = string.Empty;
  public string XPath { get; set; } = string.Empty;
}
