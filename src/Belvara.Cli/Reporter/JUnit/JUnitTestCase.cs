/*
 * XML shape of one JUnit testcase: name, time in seconds and classname as attributes, with
 * optional failure and system-out child elements that XmlSerializer omits when they are null.
 */
using System.Xml.Serialization;

namespace Belvara.Cli.Reporter.JUnit;

[XmlRoot(ElementName = "testcase")]
public class JUnitTestCase
{
	[XmlAttribute(AttributeName = "name")]
	public string Name { get; set; } = string.Empty;

	[XmlAttribute(AttributeName = "time")]
	public decimal Time { get; set; }

	[XmlAttribute(AttributeName = "classname")]
	public string Classname { get; set; } = string.Empty;

	[XmlElement("failure")]
	public JUnitTestCaseFailure? Failure { get; set; }

	[XmlElement("system-out")]
	public string? SystemOut { get; set; }
}
