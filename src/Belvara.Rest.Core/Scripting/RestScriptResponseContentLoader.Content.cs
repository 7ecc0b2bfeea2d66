/*
 * Turns a REST response body into an object that scripts can use. XML and YAML bodies are first
 * rewritten as JSON text, and JSON passes as it is. The script API then parses that JSON, and the
 * result is cached in _content. Any failure while converting or parsing is rethrown as
 * RestScriptContentConversionException, which carries the raw content type.
 */
using System.Xml.Linq;
using Belvara.Common.Utils;
using Belvara.Rest.Core.Exceptions;
using Belvara.Rest.Data.Models;
using YamlDotNet.Serialization;

namespace Belvara.Rest.Core.Scripting;

public partial class RestScriptResponseContentLoader
{
    /// <summary>
    /// JSON, XML and YAML responses are parsed into a script object once; other types give null.
    /// </summary>
    internal object? LoadContent()
    {
        // Once _content is set, later calls return it without reading the body again; for the
        // other content types this method never sets it.
        if (_content != null || _contentType.Parsed is not (RestResponseContentType.Json or RestResponseContentType.Xml or RestResponseContentType.Yaml))
        {
            return _content;
        }

        var text = LoadTextContent();
        try
        {
            // XML keeps its root under its own name, so <a x="1"><b>t</b></a> becomes
            // {"a":{"@x":"1","b":"t"}}. YAML is deserialized into plain objects and serialized
            // again as JSON-compatible text.
            var json = _contentType.Parsed switch
            {
                RestResponseContentType.Xml => JsonUtil.Serialize(XDocument.Parse(text).Root is { } root
                    ? new Dictionary<string, object?> { [root.Name.LocalName] = XmlToObject(root) }
                    : null),
                RestResponseContentType.Yaml => new SerializerBuilder().JsonCompatible().Build().Serialize(new DeserializerBuilder().Build().Deserialize<object>(text)),
                _ => text,
            };
            return _content = _scriptApi.ParseJsonToScriptItem(json);
        }
        catch (Exception ex)
        {
            // Errors from XML, YAML or JSON parsing all surface as this one exception type, with
            // the original as its inner exception.
            throw new RestScriptContentConversionException(_contentType.Raw, ex);
        }
    }

    /// <summary>
    /// A leaf element becomes its text; otherwise attributes are keyed "@name", child elements by
    /// name (a list when repeated) and text by "#text".
    /// </summary>
    private static object? XmlToObject(XElement element)
    {
        // For example, <b>t</b> gives "t", and an empty <b/> gives an empty string.
        if (!element.HasElements && !element.HasAttributes)
        {
            return element.Value;
        }

        var result = new Dictionary<string, object?>();
        foreach (var attribute in element.Attributes())
        {
            result["@" + attribute.Name.LocalName] = attribute.Value;
        }

        // Children are grouped by local name only, so <i>1</i><i>2</i> gives "i":["1","2"], while
        // a single <i>1</i> gives "i":"1".
        foreach (var children in element.Elements().GroupBy(x => x.Name.LocalName))
        {
            var values = children.Select(XmlToObject).ToList();
            result[children.Key] = values.Count == 1 ? values[0] : values;
        }

        // Text is kept only when there are no child elements, so <a id="1">x</a> gives
        // {"@id":"1","#text":"x"}; the text around children of mixed content is not kept.
        if (!element.HasElements && element.Value.Length > 0)
        {
            result["#text"] = element.Value;
        }

        return result;
    }
}
