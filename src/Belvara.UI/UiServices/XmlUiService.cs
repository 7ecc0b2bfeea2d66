/*
 * Applies the request's XPath expression to its XML text and returns the resulting string.
 */
using Belvara.Common.Utils;
using Belvara.UI.Models;

namespace Belvara.UI.UiServices;

public class XmlUiService
{
    public string ApplyXPath(ApplyXPathModel request)
    {
        return XPathUtil.ApplyXPath(request.Xml, request.XPath);
    }
}
