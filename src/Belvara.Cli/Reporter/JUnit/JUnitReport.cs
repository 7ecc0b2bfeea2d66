/*
 * Root XML shape of a JUnit report: a testsuites element holding one testsuite element per list
 * entry.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Belvara.Cli.Reporter.JUnit;

[XmlRoot(ElementName = "testsuites")]
public class JUnitReport
{
	[XmlElement(ElementName = "testsuite")]
	public List<JUnitTestSuite> TestSuites { get; set; } = [];
}
