/*
 * Lets user scripts register callbacks for finished REST calls and for streamed events, and fires
 * them when the invoker reports either. Registering adds the script callback to one of two
 * holders. InvokeOnCallCompleted and InvokeOnEventReceived build a context object from the
 * invoker's data, hand it to the matching holder through the invoker script API, and await the
 * result. The maximum response size is read from config once, at construction.
 */
using System.IO.Abstractions;
using Belvara.Common.XmlDocs;
using Belvara.Core.Api.Scripting;
using Belvara.Data.Api.Models;
using Belvara.Rest.Core.Scripting.Models;
using Belvara.Rest.Core.Utils;
using Belvara.Rest.Data.Models;

namespace Belvara.Rest.Core.Scripting;

/// <summary>
/// Exposed to user scripts as belvaraRest, with lowercase member names matching script conventions.
/// </summary>
[BuildXmlDocs]
[ScriptApi("belvaraRest")]
public class RestOperationScriptApi
{
    private readonly IFileSystem _fileSystem;
    private readonly IInvokerScriptApi _invokerScriptRunner;
    private readonly long _maxResponseSize;

    /// <summary>
    /// Callbacks from both registration methods pile up in these holders, and each Invoke method
    /// passes its context to the callbacks of the matching holder.
    /// </summary>
    private readonly ScriptCallbackHolder<RestScriptCallCompletedContext> _onCallCompletedCallbacks = new();
    private readonly ScriptCallbackHolder<RestScriptStreamEventReceivedContext> _onStreamEventReceivedCallbacks = new();

    internal RestOperationScriptApi(IFileSystem fileSystem, IInvokerScriptApi invokerScriptRunner, IBelvaraConfig belvaraConfig)
    {
        _fileSystem = fileSystem;
        _invokerScriptRunner = invokerScriptRunner;
        _maxResponseSize = belvaraConfig.RestMaxResponseSize;
    }

    /// <summary>
    /// Runs when a call has completed.
    /// </summary>
    public void onCallCompleted([ScriptType(typeof(Action<RestScriptCallCompletedContext>))] dynamic callback)
    {
        _onCallCompletedCallbacks.AddCallback(callback);
    }

    /// <summary>
    /// Runs when a stream event is received.
    /// </summary>
    public void onStreamEventReceived([ScriptType(typeof(Action<RestScriptStreamEventReceivedContext>))] dynamic callback)
    {
        _onStreamEventReceivedCallbacks.AddCallback(callback);
    }

    internal async Task InvokeOnCallCompleted(RestResponseMessage response, string pathToContent, RestResponseHeaders headers, RestResponseTrailers trailers)
    {
        // The loader gets the content file path and the configured size limit, so the body is read
        // only if a callback asks for it.
        var contentLoader = new RestScriptResponseContentLoader(_fileSystem,
            pathToContent, _invokerScriptRunner, headers.ContentType, response, _maxResponseSize);

        // Headers and trailers become string dictionaries and then script objects, which is why
        // the context stores them typed as object.
        var context = new RestScriptCallCompletedContext(
            new RestScriptResponse(headers, response, contentLoader),
            new RestScriptStatus(headers.Status),
            (long)response.DurationMillis,
            _invokerScriptRunner.CreateScriptObject(RestKeyValueConverter.ConvertToDictionary(headers.Headers)),
            _invokerScriptRunner.CreateScriptObject(RestKeyValueConverter.ConvertToDictionary(trailers.Trailers)));

        await _invokerScriptRunner.InvokeCallbacks(_onCallCompletedCallbacks, context);
    }

    internal async Task InvokeOnEventReceived(RestStreamedEventMessage message)
    {
        var context = new RestScriptStreamEventReceivedContext(message);

        await _invokerScriptRunner.InvokeCallbacks(_onStreamEventReceivedCallbacks, context);
    }
}
