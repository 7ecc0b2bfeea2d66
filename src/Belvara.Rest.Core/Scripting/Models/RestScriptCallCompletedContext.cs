/*
 * Holds the outcome of one finished REST call for script callbacks: the response, its status, the
 * elapsed milliseconds, and the header and trailer maps. Only code in the same assembly can build
 * it, and scripts get read-only properties.
 */
using Belvara.Common.XmlDocs;
using Belvara.Core.Api.Scripting;

namespace Belvara.Rest.Core.Scripting.Models;

[BuildXmlDocs]
public class RestScriptCallCompletedContext
{
    internal RestScriptCallCompletedContext(RestScriptResponse response, RestScriptStatus status, long durationMillis,
        object headers, object trailers)
    {
        this.status = status;
        this.headers = headers;
        this.trailers = trailers;
        this.response = response;
        this.durationMillis = durationMillis;
    }

    public long durationMillis { get; }
    public RestScriptStatus status { get; }
    public RestScriptResponse response { get; }
    [ScriptType(typeof(IReadOnlyDictionary<string, string>))] public object headers { get; }
    [ScriptType(typeof(IReadOnlyDictionary<string, string>))] public object trailers { get; }
}
