/*
 * Gives scripts a view of a REST response. Size and content type are copied once at construction,
 * while the body is fetched from the content loader each time a content property is read.
 */
using Belvara.Common.XmlDocs;
using Belvara.Core.Api.Scripting;
using Belvara.Rest.Data.Models;

namespace Belvara.Rest.Core.Scripting.Models;

[BuildXmlDocs]
public class RestScriptResponse
{
    private readonly RestScriptResponseContentLoader _contentLoader;

    internal RestScriptResponse(RestResponseHeaders headers, RestResponseMessage response,
        RestScriptResponseContentLoader contentLoader)
    {
        _contentLoader = contentLoader;
        size = response.Size;
        // A missing raw content type becomes an empty string, so scripts never see null here.
        contentType = headers.ContentType.Raw ?? string.Empty;
    }

    public long size { get; }
    public string contentType { get; }

    public object? content => _contentLoader.LoadContent();
    public string? rawContentText => _contentLoader.LoadTextContent();

    [ScriptType(typeof(byte[]))]
    public object rawContentBytes => _contentLoader.LoadByteContent();
}
