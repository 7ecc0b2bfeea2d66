/*
 * Exposes a call's status detail text and numeric status code to scripts.
 */
using Belvara.Common.XmlDocs;
using Belvara.Grpc.Data.Models;

namespace Belvara.Grpc.Core.Models.Scripting;

[BuildXmlDocs]
public class GrpcScriptStatus
{
    internal GrpcScriptStatus(GrpcStatus status)
    {
        this.detail = status.Detail;
        this.code = status.StatusCode;
    }

    public string detail { get; }

    public int code { get; }
}
