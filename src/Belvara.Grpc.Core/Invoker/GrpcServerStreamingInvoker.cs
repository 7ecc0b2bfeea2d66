/*
 * Runs a server streaming gRPC call, where the single request message starts the call and the
 * responses are consumed in the background. SendRequest opens the call and launches a header
 * listener and a response listener without awaiting them, so it returns at once. CompleteCall
 * later awaits both listeners before reporting the final status and trailers.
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

public class GrpcServerStreamingInvoker : AbstractGrpcInvoker
{
    private AsyncServerStreamingCall<IMessage>? _call;
    private Task? _responseTask;
    private Task? _headerTask;

    public GrpcServerStreamingInvoker(IServiceProvider sp, GrpcInvokerOptions options, GrpcChannel channel, GrpcInvokerTracer tracer)
        : base(sp, options, channel, tracer)
    {
    }

    private AsyncServerStreamingCall<IMessage> Call => _call ?? throw new CallNotStartedException();

    protected override async Task CompleteCall()
    {
        // Awaiting the listeners first means every streamed response and any reported error is
        // handled before the trailers.
        await (_headerTask ?? throw new CallNotStartedException());
        await (_responseTask ?? throw new CallNotStartedException());
        await OnTrailers(Call.GetStatus(), GetTrailers());
    }

    protected override Task SendRequest(IMessage body)
    {
        // The call is opened here rather than in a separate start step, because the request body
        // is sent as part of opening it.
        _call = CallInvoker.AsyncServerStreamingCall<IMessage, IMessage>(Method, null, CallOptions, body);
        _headerTask = StartHeaderListener();
        _responseTask = StartResponseListener();
        return Task.CompletedTask;
    }

    private Metadata? GetTrailers()
    {
        return IgnoreInvalidOperationException(() => Call.GetTrailers());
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
            await OnError(e);
        }
    }

    private async Task StartResponseListener()
    {
        // An RpcException is passed to OnError; any other exception faults this task and is
        // rethrown when CompleteCall awaits it.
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
}
