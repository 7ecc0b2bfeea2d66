/*
 * Reformats XML by parsing it into an XDocument and returning its indented string form, which
 * omits the XML declaration.
 */
using Belvara.Rest.Data.Models;
using System.Xml.Linq;

namespace Belvara.Rest.Core.Operations.ResponseFormatters;

public class XmlResponseFormatter : IResponseFormatter
{
    public RestResponseContentType ContentType => RestResponseContentType.Xml;

    public string Format(string content)
    {
        var xDoc = XDocument.Parse(content);
        return xDoc.ToString();
    }
}
