/*
 * XML shape of a JUnit testsuite: identity, counts, duration, timestamp, host and package as
 * attributes, with one testcase child per list entry. The tests, failures and errors counts are
 * stored separately from TestCases, so whoever fills them in must keep them consistent with the
 * listed cases.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Belvara.Cli.Reporter.JUnit;

[XmlRoot(ElementName = "testsuite")]
public class JUnitTestSuite
{
	[XmlAttribute(AttributeName = "id")]
	public int Id { get; set; }

	[XmlAttribute(AttributeName = "name")]
	public string Name { get; set; } = string.Empty;

	[XmlAttribute(AttributeName = "tests")]
	public int Tests { get; set; }

	[XmlAttribute(AttributeName = "failures")]
	public int Failures { get; set; }

	[XmlAttribute(AttributeName = "errors")]
	public int Errors { get; set; }

	[XmlAttribute(AttributeName = "time")]
	public decimal Time { get; set; }

	/// <summary>
	/// Serialized by XmlSerializer in xsd dateTime form; JUnitReporter fills it with the current
	/// UTC time.
	/// </summary>
	[XmlAttribute(AttributeName = "timestamp")]
	public DateTime Timestamp { get; set; }

	[XmlAttribute(AttributeName = "hostname")]
	public string Hostname { get; set; } = string.Empty;

	[XmlAttribute(AttributeName = "package")]
	public string Package { get; set; } = string.Empty;

	[XmlElement(ElementName = "testcase")]
	public List<JUnitTestCase> TestCases { get; set; } = [];
}
