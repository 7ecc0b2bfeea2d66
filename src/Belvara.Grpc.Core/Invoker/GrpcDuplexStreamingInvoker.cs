/*
 * Runs a bidirectional streaming gRPC call on top of the shared invoker base. StartCall opens the
 * call and at once launches two background tasks: one waits for the response headers and the other
 * drains the response stream. Because of this, requests written through SendRequest can overlap
 * with incoming responses. CompleteCall then closes the request side, waits for both listeners and
 * reports the final status and trailers.
 */
using System;
using System.Threading.Tasks;
using Google.Protobuf;
using Grpc.Core;
using Grpc.Net.Client;
using Belvara.Grpc.Core.Exceptions;
using Belvara.Grpc.Core.Extensions;
using Belvara.Grpc.Core.Tracing;

namespace Belvara.Grpc.Core.Invoker;

public class GrpcDuplexStreamingInvoker : AbstractGrpcInvoker
{
    private AsyncDuplexStreamingCall<IMessage, IMessage>? _call;
    private Task? _responseTask;
    private Task? _headersTask;

    public GrpcDuplexStreamingInvoker(IServiceProvider sp, GrpcInvokerOptions options, GrpcChannel channel, GrpcInvokerTracer tracer)
        : base(sp, options, channel, tracer)
    {
    }

    /// <summary>
    /// Throws CallNotStartedException whenever it is read before StartCall has assigned the call.
    /// </summary>
    private AsyncDuplexStreamingCall<IMessage, IMessage> Call => _call ?? throw new CallNotStartedException();

    protected override void StartCall()
    {
        _call = CallInvoker.AsyncDuplexStreamingCall<IMessage, IMessage>(Method, null, CallOptions);
        _headersTask = StartHeaderListener();
        _responseTask = StartResponseListener();
    }

    protected override async Task CompleteCall()
    {
        // When cancellation has been requested, the request stream is left open, and the listeners
        // and trailers are neither awaited nor reported.
        if (CancellationToken.IsCancellationRequested)
        {
            return;
        }

        // The request stream is closed first so the server can finish its side, which lets the
        // response listener's loop reach its end.
        await Call.RequestStream.CompleteAsync();
        await (_headersTask ?? throw new CallNotStartedException());
        await (_responseTask ?? throw new CallNotStartedException());
        await OnTrailers(Call.GetStatus(), GetTrailers());
    }

    protected override Task SendRequest(IMessage body)
    {
        return Call.RequestStream.WriteAsync(body, CancellationToken);
    }

    private async Task StartHeaderListener()
    {
        // Does not wait for headers when the deadline has already passed or cancellation was
        // requested.
        if (CallOptions.IsDeadlineExceeded() || CancellationToken.IsCancellationRequested)
        {
            return;
        }

        try
        {
            OnHeaders(await Call.ResponseHeadersAsync.WaitAsync(CancellationToken));
        }
        catch (RpcException e)
        {
            // Header failures are reported through the same OnError path as response stream
            // failures.
            await OnError(e);
        }
    }

    private async Task StartResponseListener()
    {
        try
        {
            await foreach (var message in Call.ResponseStream.ReadAllAsync(CancellationToken))
            {
                await OnResponse(message);
            }
        }
        catch (RpcException e)
        {
            await OnError(e);
        }
    }

    /// <summary>
    /// An InvalidOperationException from GetTrailers goes through IgnoreInvalidOperationException
    /// instead of escaping CompleteCall.
    /// </summary>
    private Metadata? GetTrailers()
    {
        return IgnoreInvalidOperationException(() => Call.GetTrailers());
    }
}
