/*
 * Collects the callbacks a user script registers for one gRPC call and runs them as the call goes
 * on. Scripts register through onResponse and onCallCompleted; the invoker then calls
 * InvokeOnResponse for each received message and InvokeOnCallCompleted at the end. Both build a
 * context object and hand it, with the matching holder, to the shared script runner. One message
 * counter links the two paths: it numbers each response and, at completion, tells how many
 * arrived.
 */
namespace Belvara.Grpc.Core.Scripting;

using System;
using System.Threading.Tasks;
using Belvara.Common.XmlDocs;
using Belvara.Core.Api.Scripting;
using Belvara.Grpc.Core.Models.Scripting;
using Belvara.Grpc.Core.Utils;
using Belvara.Grpc.Data.Models;

/// <summary>
/// Script-facing API exposed as "belvaraGrpc"; user scripts register callbacks that run per
/// response message and once when the call completes.
/// </summary>
[ScriptApi("belvaraGrpc")]
[BuildXmlDocs]
public class GrpcOperationScriptApi
{
    private readonly IInvokerScriptApi _invokerScriptRunner;

    internal GrpcOperationScriptApi(IInvokerScriptApi invokerScriptRunner)
    {
        this._invokerScriptRunner = invokerScriptRunner;
    }

    /// <summary>
    /// Zero-based index of the next response message; after three responses it holds 3, which
    /// InvokeOnCallCompleted then passes on as the message count.
    /// </summary>
    private int _messageIndex;

    private readonly ScriptCallbackHolder<GrpcScriptResponseMessageContext> _onResponseCallbacks = new();

    private readonly ScriptCallbackHolder<GrpcScriptCallCompletedContext> _onCallCompletedCallbacks = new();

    public void onResponse([ScriptType(typeof(Action<GrpcScriptResponseMessageContext>))] dynamic callback)
    {
        this._onResponseCallbacks.AddCallback(callback);
    }

    public void onCallCompleted([ScriptType(typeof(Action<GrpcScriptCallCompletedContext>))] dynamic callback)
    {
        this._onCallCompletedCallbacks.AddCallback(callback);
    }

    internal async Task InvokeOnResponse(string msgJson, int size)
    {
        var msg = this._invokerScriptRunner.ParseJsonToScriptItem(msgJson);
        // The post-increment gives this message the current index and advances the counter, so the
        // first response gets 0 and the second gets 1.
        GrpcScriptResponseMessageContext context = new GrpcScriptResponseMessageContext(msg, size, this._messageIndex++);
        await this._invokerScriptRunner.InvokeCallbacks(this._onResponseCallbacks, context);
    }

    internal async Task InvokeOnCallCompleted(GrpcResponseHeaders headers, GrpcResponseTrailers trailers)
    {
        // headers may be null and gives an empty-or-null header conversion through ?., but
        // trailers is dereferenced directly, so a null trailers throws. A missing duration stays
        // null instead of becoming 0.
        GrpcScriptCallCompletedContext context = new GrpcScriptCallCompletedContext(
            trailers.Status,
            trailers.DurationMillis.HasValue ? (long)trailers.DurationMillis.Value : (long?)null,
            this._invokerScriptRunner.CreateScriptObject(GrpcKeyValueConverter.ConvertToDictionary(headers?.Header)),
            this._invokerScriptRunner.CreateScriptObject(GrpcKeyValueConverter.ConvertToDictionary(trailers.Trailer)),
            this._messageIndex);
        await this._invokerScriptRunner.InvokeCallbacks(this._onCallCompletedCallbacks, context);
    }
}
