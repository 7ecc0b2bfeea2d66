/*
 * Runs one gRPC call for an operation whose shape comes from a protobuf MethodDescriptor, with
 * request and response messages handled as IMessage through marshallers built from that
 * descriptor. Start builds the call options, turns on the tracer's meta events, captures the
 * execution context and lets the subclass open the call in StartCall. SendRequest converts each
 * request and writes it through the subclass inside the captured context, and Complete lets the
 * subclass finish the call. Subclasses report results through OnHeaders, OnResponse, OnTrailers
 * and OnError, which format them and pass them to the OnMessage listener and the optional script
 * API, both held in the shared GrpcInvokerOptions. Each of these four reporting methods returns at
 * once when the options' cancellation token is cancelled.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using Grpc.Core;
using Belvara.Common.ServerTiming;
using Belvara.Core.Api.Invoker;
using Belvara.Core.Api.Scripting;
using Belvara.Data.Api.Models;
using Belvara.Grpc.Core.Exceptions;
using Belvara.Grpc.Core.Scripting;
using Belvara.Grpc.Core.Tracing;
using Belvara.Grpc.Core.Utils;
using Belvara.Grpc.Data.Models;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using MethodType = Grpc.Core.MethodType;
using ServerTimingHeader = Belvara.Common.ServerTiming.ServerTimingHeader;

namespace Belvara.Grpc.Core.Invoker;

/// <summary>
/// Derives from ClientBase so that subclasses get a CallInvoker bound to the channel handed to the
/// base constructor.
/// </summary>
public abstract class AbstractGrpcInvoker : global::Grpc.Core.ClientBase, IInvoker<GrpcRequest>
{
    private readonly CallOptionsBuilder _callOptionsBuilder;
    private readonly ProtoJsonFormatter _jsonFormatter;
    private readonly GrpcInvokerOptions _options;
    private readonly global::Grpc.Net.Client.GrpcChannel _channel;
    private readonly GrpcInvokerTracer _tracer;

    private readonly TimeProvider _timeProvider;
    private readonly GrpcRequestConverter _grpcRequestConverter;
    private readonly ILogger<AbstractGrpcInvoker> _logger;

    /// <summary>
    /// Stays null until Start builds it, so the CallOptions property throws CallNotStartedException
    /// before then.
    /// </summary>
    private global::Grpc.Core.CallOptions? _callOptions;
    /// <summary>
    /// Holds the headers OnHeaders last stored, so that OnTrailers can give the script's completed
    /// hook both headers and status; if no headers were reported it keeps the field's default.
    /// </summary>
    private GrpcResponseHeaders _headers;
    /// <summary>
    /// Set in Start and used by SendRequest, which throws CallNotStartedException while it is still
    /// null.
    /// </summary>
    private System.Threading.ExecutionContext? _callContext;

    protected global::Grpc.Core.CallOptions CallOptions => _callOptions ??
                                                   throw new CallNotStartedException();

    protected System.Threading.CancellationToken CancellationToken => _options.CancellationToken;

    /// <summary>
    /// Built once in the constructor; subclasses pass it to CallInvoker together with CallOptions
    /// when they open the call.
    /// </summary>
    internal global::Grpc.Core.Method<IMessage, IMessage> Method { get; }

    private MethodDescriptor MethodDescriptor => _options.MethodDescriptor;

    protected abstract Task SendRequest(IMessage message);

    protected AbstractGrpcInvoker(IServiceProvider sp,
        GrpcInvokerOptions options,
        global::Grpc.Net.Client.GrpcChannel channel,
        GrpcInvokerTracer tracer) : base(channel)
    {
        _options = options;
        _channel = channel;
        _tracer = tracer;

        _timeProvider = sp.GetRequiredService<TimeProvider>();
        _logger = sp.GetRequiredService<ILogger<AbstractGrpcInvoker>>();
        _callOptionsBuilder = sp.GetRequiredService<CallOptionsBuilder>();
        // The formatter that OnResponse uses to turn responses into JSON comes from the factory,
        // keyed by the operation's ImportStreamId.
        _jsonFormatter = sp.GetRequiredService<ProtoJsonFormatterFactory>()
            .CreateFormatter(options.Operation.ImportStreamId);
        _grpcRequestConverter = sp.GetRequiredService<GrpcRequestConverter>();

        // Requests are serialized with ToByteArray, and bytes are parsed with the parser of the
        // descriptor's input or output type, so the marshallers need no generated message classes.
        global::Grpc.Core.Marshaller<IMessage> requestMarshaller = CreateMarshaller(MethodDescriptor.InputType);
        global::Grpc.Core.Marshaller<IMessage> responseMarshaller = CreateMarshaller(MethodDescriptor.OutputType);

        // The method is addressed by the service's full name and the method name, with its type
        // derived from the descriptor's streaming flags.
        Method = new global::Grpc.Core.Method<IMessage, IMessage>(GetMethodType(MethodDescriptor),
            MethodDescriptor.Service.FullName,
            MethodDescriptor.Name,
            requestMarshaller,
            responseMarshaller);
    }

    /// <summary>
    /// The listener goes into the shared options; the reporting methods call OnMessage without a
    /// null check, so it must be set before the call produces any event.
    /// </summary>
    public void SetMessageListener(Action<InvokerMessage> listener) => _options.OnMessage = listener;

    /// <summary>
    /// Called from OnError for every failure whose status is not Cancelled.
    /// </summary>
    public void SetErrorListener(Func<Task> listener) => _options.OnError = listener;

    public void SetInvokerScriptRunner(IInvokerScriptApi invokerScriptRunner)
    {
        _options.InvokerScriptApi = invokerScriptRunner;
    }

    /// <summary>
    /// SetInvokerScriptRunner must run first; this wraps that runner in a GrpcOperationScriptApi
    /// and registers it, and without this step ScriptApi stays null and the script hooks in
    /// OnTrailers and OnResponse are skipped.
    /// </summary>
    public Task InitializeScript()
    {
        if (_options.InvokerScriptApi == null)
        {
            throw new InvalidOperationException("InvokerScriptApi not set");
        }

        _options.ScriptApi = new GrpcOperationScriptApi(_options.InvokerScriptApi);
        _options.InvokerScriptApi.AddApi(_options.ScriptApi);

        return Task.CompletedTask;
    }

    /// <summary>
    /// Disposes the channel given to the constructor, so the invoker owns that channel.
    /// </summary>
    public void Dispose() => _channel.Dispose();

    public async Task Start()
    {
        try
        {
            // The options must exist before StartCall, because subclasses read CallOptions there
            // to open the call.
            _callOptions = _callOptionsBuilder.BuildCallOptions(_options);
            _tracer.MetaEventProcessingEnabled = true;
            GrpcTracing.Log.BelvaraCallStart(_options.Operation.Details);
            // Requests are written in this context, so the client's events on other threads carry
            // the call's activity id.
            _callContext = System.Threading.ExecutionContext.Capture();

            StartCall();
        }
        catch (global::Grpc.Core.RpcException ex)
        {
            // Only RpcException is turned into an error report here; other exceptions from
            // building options or starting the call propagate to the caller.
            await OnError(ex);
        }
    }

    /// <summary>
    /// Returns true once the message is written, false after an RPC error (which has already gone
    /// through OnError) or when the call no longer accepts writes.
    /// </summary>
    public async Task<bool> SendRequest(GrpcRequest request)
    {
        try
        {
            var message = await _grpcRequestConverter.Convert(_options.Operation, request);

            // The size is measured before writing so that the MessageSent event reports the
            // serialized size of exactly this message.
            var size = message.CalculateSize();
            var sending = Task.CompletedTask;
            // ExecutionContext.Run runs the lambda synchronously, so the write task is assigned
            // before the await below; only the start of the write runs in the captured context.
            System.Threading.ExecutionContext.Run(_callContext ?? throw new CallNotStartedException(),
                _ => sending = SendRequest(message), null);
            await sending;

            // reset state on OS thread (reset during async HTTP code)
            _tracer.EnsureCorrectActivityIdOnCurrentThread();
            GrpcTracing.Log.MessageSent(size);
            return true;
        }
        catch (global::Grpc.Core.RpcException ex)
        {
            await OnError(ex);
            return false;
        }
        catch (InvalidOperationException ex) when (ex.Message.Contains(@"call is complete", StringComparison.Ordinal))
        {
            // ignore cannot write message after writes have been completed
            return false;
        }
    }

    public async Task Complete()
    {
        // After cancellation the call is neither completed nor given a stop event.
        if (CancellationToken.IsCancellationRequested)
        {
            return;
        }

        try
        {
            await CompleteCall();
            _tracer.EnsureCorrectActivityIdOnCurrentThread();
            GrpcTracing.Log.BelvaraCallStop();
        }
        catch (global::Grpc.Core.RpcException ex)
        {
            await OnError(ex);
        }
    }

    /// <summary>
    /// Only records the cancel event; the call itself is tied to the options' cancellation token
    /// through the CallOptions built in Start.
    /// </summary>
    public Task Cancel()
    {
        GrpcTracing.Log.BelvaraCallCancelled();
        return Task.CompletedTask;
    }

    /// <summary>
    /// The default does nothing; subclasses open the call here using Method and CallOptions.
    /// </summary>
    protected virtual void StartCall()
    {
        // implement if needed
    }

    protected virtual Task CompleteCall() => Task.CompletedTask;

    protected void OnHeaders(global::Grpc.Core.Metadata? headers)
    {
        if (CancellationToken.IsCancellationRequested)
        {
            return;
        }

        // The converted headers are stored before they are emitted, so the later completed hook
        // sees the same object the listener received.
        _headers = new GrpcResponseHeaders
        {
            Header = GrpcMetadataConverter.ConvertMetadata(headers),
        };
        _options.OnMessage(_headers);

        ProcessServerTiming(headers);
    }

    protected async Task OnTrailers(global::Grpc.Core.Status status, global::Grpc.Core.Metadata trailers)
    {
        if (CancellationToken.IsCancellationRequested)
        {
            return;
        }

        // The duration comes from the tracer's view of the call, and DurationMillis below is the
        // same span in milliseconds.
        var duration = _tracer.GetCallDuration();

        // The status code is sent both as its number and as its enum name, for example 4 together
        // with "DeadlineExceeded".
        var grpcStatus = new GrpcResponseTrailers
        {
            Status = new GrpcStatus
            {
                StatusCode = (int)status.StatusCode,
                StatusName = status.StatusCode.ToString(),
                Detail = status.Detail,
            },
            Trailer = GrpcMetadataConverter.ConvertMetadata(trailers),
            Duration = duration,
            DurationMillis = duration.TotalMilliseconds,
        };
        _options.OnMessage(grpcStatus);

        ProcessServerTiming(trailers);

        // The script hook runs last, after the listener has seen the trailers and any server
        // timing.
        await (_options.ScriptApi?.InvokeOnCallCompleted(_headers, grpcStatus) ?? Task.CompletedTask);
    }

    /// <summary>
    /// Order: log, stop event, then any rich error status as a response message, then the trailers
    /// from the exception, then the error listener; a Cancelled status reports trailers but skips
    /// the error listener.
    /// </summary>
    protected async Task OnError(global::Grpc.Core.RpcException ex)
    {
        if (CancellationToken.IsCancellationRequested)
        {
            return;
        }

        _logger.LogInformation(ex, "error during grpc invocation");

        GrpcTracing.Log.BelvaraCallStop();

        var richStatus = TryExtractRichError(ex);
        if (richStatus != null)
        {
            // A decoded Google.Rpc.Status is itself an IMessage, so it reaches listeners and
            // scripts as a normal response formatted as JSON.
            await OnResponse(richStatus);
        }

        await OnTrailers(ex.Status, ex.Trailers);
        if (ex.StatusCode != global::Grpc.Core.StatusCode.Cancelled)
        {
            await _options.OnError();
        }
    }

    protected async Task OnResponse(IMessage response)
    {
        if (CancellationToken.IsCancellationRequested)
        {
            return;
        }

        var size = response.CalculateSize();
        _tracer.EnsureCorrectActivityIdOnCurrentThread();
        GrpcTracing.Log.MessageReceived(size);

        var startTimestamp = _tracer.GetCallStartTime();
        // The elapsed time is local now minus the tracer's call start time, so a response that
        // arrives 250 ms after the start carries 250 ms.
        var timeSinceStart = _timeProvider.GetLocalNow() - startTimestamp;

        var json = _jsonFormatter.Format(response);

        var grpcResponseMessage = new GrpcResponseMessage(json, timeSinceStart);
        _options.OnMessage(grpcResponseMessage);

        await (_options.ScriptApi?.InvokeOnResponse(json, size) ?? Task.CompletedTask);
    }

    /// <summary>
    /// Returns default(T), which is null for reference types, when f throws
    /// InvalidOperationException; any other exception passes through.
    /// </summary>
    protected T IgnoreInvalidOperationException<T>(Func<T> f)
    {
        try
        {
            return f();
        }
        catch (InvalidOperationException)
        {
            return default;
        }
    }

    /// <summary>
    /// Reads the Server-Timing entry from headers or trailers: null metadata or a missing entry
    /// does nothing, entries are emitted only when at least one was parsed, and any exception is
    /// logged as a warning so that a bad header cannot fail the call.
    /// </summary>
    private void ProcessServerTiming(global::Grpc.Core.Metadata? headers)
    {
        try
        {
            var headerValue = headers?.GetValue(@"Server-Timing");
            if (headerValue == null)
            {
                return;
            }

            var timings = ServerTimingHeader.Parse(headerValue).ToList();
            if (timings.Count > 0)
            {
                _options.OnMessage(new ServerTimingMessage(timings));
            }
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, @"Could not read server timing header");
        }
    }

    /// <summary>
    /// Returns the rich status decoded from the exception's trailers; if the details cannot be
    /// parsed as protobuf it returns null, and OnError goes on with the trailers alone.
    /// </summary>
    private Google.Rpc.Status? TryExtractRichError(global::Grpc.Core.RpcException ex)
    {
        try
        {
            return ex.GetRpcStatus();
        }
        catch (InvalidProtocolBufferException)
        {
            // our fallback will just try to print it as a message
        }

        return null;
    }

    private global::Grpc.Core.Marshaller<IMessage> CreateMarshaller(MessageDescriptor descriptor)
    {
        return global::Grpc.Core.Marshallers.Create<IMessage>(serializer: obj => obj.ToByteArray(),
            deserializer: descriptor.Parser.ParseFrom);
    }

    /// <summary>
    /// Both streaming flags give DuplexStreaming, the client flag alone gives ClientStreaming, the
    /// server flag alone gives ServerStreaming, and neither flag gives Unary.
    /// </summary>
    private MethodType GetMethodType(MethodDescriptor descriptor)
    {
        if (descriptor.IsClientStreaming && descriptor.IsServerStreaming)
        {
            return MethodType.DuplexStreaming;
        }

        if (descriptor.IsClientStreaming)
        {
            return MethodType.ClientStreaming;
        }

        if (descriptor.IsServerStreaming)
        {
            return MethodType.ServerStreaming;
        }

        return MethodType.Unary;
    }
}
