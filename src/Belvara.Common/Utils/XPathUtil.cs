/*
 * Evaluates an XPath expression on an XML string. Matched nodes come back as their outer XML, one
 * per line, and number, string or boolean results come back as invariant text, so count(//a) gives
 * "3".
 */
using System.Xml;
using System.Xml.XPath;

namespace Belvara.Common.Utils;

public static class XPathUtil
{
    public static string ApplyXPath(string xml, string xpath)
    {
        var document = new XmlDocument();
        document.LoadXml(xml);
        var navigator = document.CreateNavigator()!;
        var result = navigator.Evaluate(xpath);
        if (result is not XPathNodeIterator nodes)
        {
            return Convert.ToString(result, System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty;
        }

        return string.Join(Environment.NewLine, nodes.Cast<XPathNavigator>().Select(n => n.OuterXml));
    }
}
