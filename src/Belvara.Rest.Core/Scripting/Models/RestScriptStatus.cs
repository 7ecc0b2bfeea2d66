/*
 * Copies the status code, success flag and reason phrase of a REST status into read-only
 * properties that scripts can read.
 */
using Belvara.Common.XmlDocs;
using Belvara.Rest.Data.Models;

namespace Belvara.Rest.Core.Scripting.Models;

[BuildXmlDocs]
public class RestScriptStatus
{
    internal RestScriptStatus(RestStatus status)
    {
        code = status.StatusCode;
        isSuccess = status.Ok;
        reasonPhrase = status.ReasonPhrase;
    }

    public int code { get; }
    public bool isSuccess { get; }
    public string reasonPhrase { get; }
}
