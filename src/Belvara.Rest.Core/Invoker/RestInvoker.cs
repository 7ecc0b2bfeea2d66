/*
 * Runs REST calls and reports each one as a series of InvokerMessages through the OnMessage
 * callback held in the shared RestInvokerOptions. The messages come in this order: response
 * headers, the processed response with its duration, server timing metrics if any, then trailers.
 * After that, the script API's completion callback runs. Listeners and the script runner are
 * stored on the options, so they must be set before InitializeScript and SendRequest. Failures
 * become a RestErrorDetailsMessage plus an OnError call, while cancellation through the invoker's
 * own token just returns false.
 */
using Belvara.Common;
using Belvara.Common.Exceptions;
using Belvara.Common.ServerTiming;
using Belvara.Core.Api.Invoker;
using Belvara.Core.Api.Scripting;
using Belvara.Core.Api.Utils;
using Belvara.Data.Api.Models;
using Belvara.Rest.Core.Exceptions;
using Belvara.Rest.Core.Invoker.ResponseProcessors;
using Belvara.Rest.Core.Resources;
using Belvara.Rest.Core.Scripting;
using Belvara.Rest.Core.Tracing;
using Belvara.Rest.Core.Utils;
using Belvara.Rest.Data.Models;
using Microsoft.Extensions.Logging;
using Belvara.Common.Extensions;
using System.Globalization;
using System.Diagnostics;
using System.IO.Abstractions;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Sockets;

namespace Belvara.Rest.Core.Invoker;

/// <summary>
/// This implements the actual REST invoker.
/// </summary>
public sealed class RestInvoker : IInvoker<RestRequest>, IDisposable
{
    private readonly RestInvokerOptions _options;
    private readonly HttpClient _httpClient;
    private readonly RestInvokerTracer _tracer;
    private readonly RestRequestConverter _requestConverter;
    private readonly RestResponseProcessor _responseProcessor;
    private readonly IDataPathProvider _dataPathProvider;
    private readonly ILogger<RestInvoker> _logger;
    private readonly IBelvaraConfig _belvaraConfig;
    private readonly IFileSystem _fileSystem;
    private readonly TimeProvider _timeProvider;

    public RestInvoker(RestInvokerOptions options, HttpClient httpClient, RestInvokerTracer tracer, RestRequestConverter requestConverter,
        RestResponseProcessor responseProcessor, IDataPathProvider dataPathProvider, ILogger<RestInvoker> logger, IBelvaraConfig belvaraConfig,
        IFileSystem fileSystem, TimeProvider timeProvider)
    {
        _options = options;
        _httpClient = httpClient;
        _tracer = tracer;
        _requestConverter = requestConverter;
        _responseProcessor = responseProcessor;
        _dataPathProvider = dataPathProvider;
        _logger = logger;
        _belvaraConfig = belvaraConfig;
        _fileSystem = fileSystem;
        _timeProvider = timeProvider;
    }

    /// <inheritdoc/>
    public void SetMessageListener(Action<InvokerMessage> listener)
    {
        _options.OnMessage = listener;
    }

    /// <inheritdoc/>
    public void SetErrorListener(Func<Task> listener)
    {
        _options.OnError = listener;
    }

    /// <inheritdoc/>
    public void SetInvokerScriptRunner(IInvokerScriptApi invokerScriptRunner)
    {
        _options.InvokerScriptApi = invokerScriptRunner;
    }

    /// <inheritdoc/>
    public Task InitializeScript()
    {
        // InitializeScript depends on SetInvokerScriptRunner having been called first.
        if (_options.InvokerScriptApi == null)
        {
            throw new InvalidOperationException(nameof(_options.InvokerScriptApi) + " not set");
        }

        // Until this runs, ScriptApi stays null and SendRequest skips the completion callback.
        _options.ScriptApi = new RestOperationScriptApi(_fileSystem, _options.InvokerScriptApi, _belvaraConfig);
        _options.InvokerScriptApi.AddApi(_options.ScriptApi);

        return Task.CompletedTask;
    }

    /// <inheritdoc/>
    public Task Start()
    {
        _tracer.MetaEventProcessingEnabled = true;
        // The comparison with true treats a null setting as validation enabled.
        RestTracing.Log.BelvaraCallStart(_options.Operation.Details.DisableServerCertificateValidation == true);
        return Task.CompletedTask;
    }

    /// <inheritdoc/>
    public async Task<bool> SendRequest(RestRequest request)
    {
        // A call that is already cancelled sends nothing and reports nothing.
        if (_options.CancellationToken.IsCancellationRequested)
        {
            return false;
        }

        try
        {
            using var requestMessage = await _requestConverter.Convert(_options.Operation, request, _options.AuthState);
            // On macOS a required HTTP/3 request throws here, before anything is sent, and the
            // error goes through the general catch below.
            CheckHttpVersionSupport(requestMessage);

            // Both timers start before sending, so DurationMillis covers sending, waiting for
            // headers and processing the body in the response processor.
            var stopwatch = Stopwatch.StartNew();
            var started = _timeProvider.GetLocalNowDateTime();
            // ResponseHeadersRead returns once headers arrive, and the body is read later by the
            // response processor. The using keeps the response alive until the end of the try
            // block.
            using var response = await _httpClient.SendAsync(requestMessage, HttpCompletionOption.ResponseHeadersRead, _options.CancellationToken);

            // reset state on OS thread (reset during async HTTP code)
            _tracer.EnsureCorrectActivityIdOnCurrentThread();

            var headers = ProcessHeaders(response);
            var message = await _responseProcessor.Process(response, _options, started, headers);
            message.DurationMillis = stopwatch.ElapsedMilliseconds;
            _options.OnMessage(message);

            // Trailers are read only after Process has consumed the body, since trailing headers
            // are populated once the content has been read.
            var trailers = new RestResponseTrailers { Trailers = RestHeadersConverter.ConvertHeaders(response.TrailingHeaders).ToList() };

            ProcessServerTiming(response);

            _options.OnMessage(trailers);

            var scriptApi = _options.ScriptApi;
            // If cancellation happens mid-call, the messages are still sent but the script
            // callback is skipped.
            if (scriptApi != null && !_options.CancellationToken.IsCancellationRequested)
            {
                // message.Location is a relative data path, which the script API receives as an
                // absolute file path.
                var absoluteRecordingFile = _dataPathProvider.RelativeDataPathToAbsolute(message.Location);
                await scriptApi.InvokeOnCallCompleted(message, absoluteRecordingFile, headers, trailers);
            }

            return true;
        }
        catch (OperationCanceledException)
        {
            // A cancellation that did not come from the invoker's token, such as a timeout, counts
            // as a failure and calls OnError, but no error details message is sent.
            if (!_options.CancellationToken.IsCancellationRequested)
            {
                await _options.OnError();
            }
        }
        catch(Exception ex)
        {
            var rethrow = await HandleSendRequestException(ex);
            if (rethrow)
            {
                // A bare throw keeps the original stack trace.
                throw;
            }
        }

        return false;
    }

    /// <summary>
    /// Reports the failure as an error message and returns true when the caller should rethrow,
    /// meaning for anything that is not an BelvaraException.
    /// </summary>
    private async Task<bool> HandleSendRequestException(Exception? ex)
    {
        _logger.LogInformation(ex, "error during REST invocation");
        // The stop event is logged here, so a failed call also produces a stop event.
        RestTracing.Log.BelvaraCallStop();

        // Arms are tried in order, so a socket inner exception wins even over a BelvaraException.
        // For example, an HttpRequestException wrapping a SocketException reports the socket
        // message and its error code, and is rethrown.
        var errorMessage = ex switch
        {
            { InnerException: SocketException socketException } => new RestErrorDetailsMessage
            {
                Message = socketException.Message,
                Detail = string.Format(CultureInfo.InvariantCulture, Strings.Exceptions_RestCallSocketError, socketException.ErrorCode)
            },
            BelvaraException belvaraException => new RestErrorDetailsMessage
            {
                Message = Strings.Exceptions_RestCallUnknown,
                Detail = belvaraException.LocalizedMessage
            },
            _ => new RestErrorDetailsMessage
            {
                Message = Strings.Exceptions_RestCallUnknown,
                Detail = ex!.Message
            }
        };
        _options.OnMessage(errorMessage);

        await _options.OnError();
        // BelvaraExceptions are treated as already reported; every other exception is passed on to
        // the caller.
        return ex is not BelvaraException;
    }

    /// <inheritdoc/>
    public Task Complete()
    {
        RestTracing.Log.BelvaraCallStop();
        return Task.CompletedTask;
    }

    /// <inheritdoc/>
    public Task Cancel()
    {
        RestTracing.Log.BelvaraCallCancelled();
        return Task.CompletedTask;
    }

    /// <inheritdoc/>
    public void Dispose()
    {
        // The factory-built client owns its handler chain, so this also releases those handlers.
        _httpClient.Dispose();
    }

    private RestResponseHeaders ProcessHeaders(HttpResponseMessage response)
    {
        var headers = response.Headers;

        var contentHeaders = response.Content.Headers;

        // Response headers come first, followed by content headers. FileName is preferred over
        // FileNameStar, and a missing Content-Disposition leaves ResponseFileName null.
        var responseHeader = new RestResponseHeaders
        {
            Headers = RestHeadersConverter.ConvertHeaders(headers).Concat(RestHeadersConverter.ConvertHeaders(contentHeaders)).ToList(),
            ContentType = RestContentTypeMapper.Parse(contentHeaders.ContentType),
            Status = new RestStatus
            {
                StatusCode = (int)response.StatusCode,
                StatusName = response.StatusCode.ToString(),
                ReasonPhrase = response.ReasonPhrase,
            },
            ResponseFileName = contentHeaders.ContentDisposition?.FileName ?? contentHeaders.ContentDisposition?.FileNameStar,
        };
        // Headers are reported before the response processor runs, so listeners see the status
        // before the response message.
        _options.OnMessage(responseHeader);
        return responseHeader;
    }

    private void ProcessServerTiming(HttpResponseMessage response)
    {
        var serverTimingHeaders = new List<string>();
        // Server-Timing values are gathered from response, content and trailing headers in that
        // order, and no message is sent when none exist.
        if (response.Headers.TryGetValues("Server-Timing", out var responseValues))
        {
            serverTimingHeaders.AddRange(responseValues);
        }

        if (response.Content.Headers.TryGetValues("Server-Timing", out var contentValues))
        {
            serverTimingHeaders.AddRange(contentValues);
        }

        if (response.TrailingHeaders.TryGetValues("Server-Timing", out var trailerValues))
        {
            serverTimingHeaders.AddRange(trailerValues);
        }

        if (serverTimingHeaders.Count == 0)
        {
            return;
        }

        // One header value can hold several metrics, so parsed results are flattened into one
        // list.
        var metrics = serverTimingHeaders.SelectMany(ServerTimingHeader.Parse).ToList();
        _options.OnMessage(new ServerTimingMessage(metrics));
    }

    private static void CheckHttpVersionSupport(HttpRequestMessage requestMessage)
    {
        // Only exact or higher policies require HTTP/3. RequestVersionOrLower can fall back, so it
        // is allowed on macOS.
        var http3Required = requestMessage.Version == HttpVersion.Version30 && requestMessage.VersionPolicy is HttpVersionPolicy.RequestVersionExact or HttpVersionPolicy.RequestVersionOrHigher;
        if (http3Required && OperatingSystem.IsMacOS())
        {
            throw new HttpVersionNotSupportedException(requestMessage.Version.ToString());
        }
    }
}
