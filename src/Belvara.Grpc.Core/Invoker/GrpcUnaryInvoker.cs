/*
 * Runs a unary gRPC call. SendRequest opens the call with the single request, reports the headers
 * when they are still expected, then awaits the one response and reports it. CompleteCall reports
 * the final status and trailers afterwards.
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

public class GrpcUnaryInvoker : AbstractGrpcInvoker
{
    private AsyncUnaryCall<IMessage>? _call;

    public GrpcUnaryInvoker(IServiceProvider sp, GrpcInvokerOptions options, GrpcChannel channel, GrpcInvokerTracer tracer)
        : base(sp, options, channel, tracer)
    {
    }

    private AsyncUnaryCall<IMessage> Call => _call ?? throw new CallNotStartedException();

    protected override async Task SendRequest(IMessage body)
    {
        _call = CallInvoker.AsyncUnaryCall<IMessage, IMessage>(Method, null, CallOptions, body);

        // Headers are awaited only while the deadline has not passed and cancellation has not been
        // requested; otherwise the code goes straight to the response.
        if (!CallOptions.IsDeadlineExceeded() && !CancellationToken.IsCancellationRequested)
        {
            OnHeaders(await _call.ResponseHeadersAsync.WaitAsync(CancellationToken));
        }

        // The response wait also observes the cancellation token, so a cancelled run stops waiting
        // here instead of blocking.
        var response = await _call.ResponseAsync.WaitAsync(CancellationToken);
        await OnResponse(response);
    }

    /// <summary>
    /// Relies on SendRequest having run first; otherwise reading Call throws
    /// CallNotStartedException.
    /// </summary>
    protected override Task CompleteCall()
    {
        return OnTrailers(Call.GetStatus(), GetTrailers());
    }

    private Metadata? GetTrailers()
    {
        return IgnoreInvalidOperationException(() => Call.GetTrailers());
    }
}
