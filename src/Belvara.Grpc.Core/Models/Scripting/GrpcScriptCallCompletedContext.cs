/*
 * Gives scripts a read-only snapshot of a finished call: status, duration, response headers and
 * trailers, and how many responses arrived. The lower-case property names are what scripts read.
 */
using System.Collections.Generic;
using Belvara.Common.XmlDocs;
using Belvara.Core.Api.Scripting;
using Belvara.Grpc.Core.Scripting;
using Belvara.Grpc.Data.Models;

namespace Belvara.Grpc.Core.Models.Scripting;

[BuildXmlDocs]
public class GrpcScriptCallCompletedContext
{
    internal GrpcScriptCallCompletedContext(GrpcStatus status,
        long? durationMillis,
        object headers,
        object trailers,
        int responseCount)
    {
        this.responseCount = responseCount;

        this.status = new GrpcScriptStatus(status);
        // A missing duration is exposed as 0 milliseconds.
        this.durationMillis = durationMillis ?? 0;
        this.headers = headers;
        this.trailers = trailers;
    }

    public long durationMillis { get; }

    public GrpcScriptStatus status { get; }

    public int responseCount { get; }

    /// <summary>
    /// Declared as object, but the ScriptType attribute describes headers and trailers to scripts
    /// as read-only string dictionaries.
    /// </summary>
    [ScriptType(typeof(IReadOnlyDictionary<string, string>))]
    public object headers { get; }

    [ScriptType(typeof(IReadOnlyDictionary<string, string>))]
    public object trailers { get; }
}
