/*
 * XML shape of a JUnit failure element, carrying its type and message as attributes.
 */
using System.Xml.Serialization;

namespace Belvara.Cli.Reporter.JUnit;

[XmlRoot(ElementName = "failure")]
public class JUnitTestCaseFailure
{
	[XmlAttribute("type")]
	public string Type { get; set; } = string.Empty;

	[XmlAttribute("message")]
	public string Message { get; set; } = string.Empty;
}
