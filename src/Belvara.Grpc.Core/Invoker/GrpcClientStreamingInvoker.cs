/*
 * Runs a client-streaming call: StartCall opens the call and starts listening for headers, each
 * SendRequest writes one message to the request stream, and CompleteCall closes the stream and
 * then reports headers, the single response and the trailers in that order. RPC failures while
 * waiting for headers go through the base class's OnError.
 */
using System;
using System.Threading.Tasks;
using Belvara.Grpc.Core.Exceptions;
using Belvara.Grpc.Core.Extensions;
using Belvara.Grpc.Core.Tracing;
using Google.Protobuf;
using Grpc.Core;
using Grpc.Net.Client;
using Metadata = Grpc.Core.Metadata;

namespace Belvara.Grpc.Core.Invoker;

public class GrpcClientStreamingInvoker : AbstractGrpcInvoker
{
    /// <summary>
    /// Stays null until StartCall; the Call property throws CallNotStartedException before then.
    /// </summary>
    private AsyncClientStreamingCall<IMessage, IMessage> _call;
    private Task _headerTask;

    private AsyncClientStreamingCall<IMessage, IMessage> Call => _call ?? throw new CallNotStartedException();

    public GrpcClientStreamingInvoker(IServiceProvider sp,
        GrpcInvokerOptions options,
        GrpcChannel channel,
        GrpcInvokerTracer tracer) :
        base(sp, options, channel, tracer)
    {
    }

    protected override void StartCall()
    {
        _call = CallInvoker.AsyncClientStreamingCall(Method, null, CallOptions);
        // The header listener starts at once, so headers can be reported while requests are still
        // being written.
        _headerTask = StartHeaderListener();
    }

    protected override async Task CompleteCall()
    {
        if (CancellationToken.IsCancellationRequested)
        {
            return;
        }

        await Call.RequestStream.CompleteAsync();
        // Waiting for the header task before reading the response keeps OnHeaders ahead of
        // OnResponse.
        await (_headerTask ?? throw new CallNotStartedException());

        // WaitAsync lets a cancelled token end the wait for the single response.
        var response = await Call.ResponseAsync.WaitAsync(CancellationToken);

        await OnResponse(response);
        await OnTrailers(Call.GetStatus(), GetTrailers());
    }

    protected override Task SendRequest(IMessage body) => Call.RequestStream.WriteAsync(body, CancellationToken);

    private async Task StartHeaderListener()
    {
        // When the deadline has already passed or the call is cancelled, no headers are awaited or
        // reported.
        if (CallOptions.IsDeadlineExceeded() || CancellationToken.IsCancellationRequested)
        {
            return;
        }

        try
        {
            var header = await Call.ResponseHeadersAsync.WaitAsync(CancellationToken);
            OnHeaders(header);
        }
        catch (RpcException ex)
        {
            await OnError(ex);
        }
    }

    /// <summary>
    /// An InvalidOperationException from reading the trailers becomes null through
    /// IgnoreInvalidOperationException, as does a call that was never started.
    /// </summary>
    private Metadata GetTrailers() => IgnoreInvalidOperationException(() => _call?.GetTrailers());
}
