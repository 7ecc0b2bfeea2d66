/*
 * Runs an in-process ASP.NET Core gRPC server on two loopback ports, so client tests can call the
 * same service over plain gRPC and over gRPC-Web. Start finds two free ports and binds HTTP/2 on
 * one and HTTP/1.1 on the other. It registers gRPC and server reflection, turns gRPC-Web on for
 * every mapped service and starts the host before returning. DisposeAsync stops the host and then
 * disposes it. Every test-service method goes through Prepare, which can delay the call, fail it
 * with a rich error status, echo two request headers and set a trailer.
 */
using System.Net;
using Belvara.Tests.Grpc.Proto;
using Google.Protobuf.WellKnownTypes;
using Google.Rpc;
using Grpc.Core;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Belvara.Tests.Grpc;

/// <summary>
/// Kestrel on 127.0.0.1 with the test service, server reflection and gRPC-Web: one HTTP/2 port for
/// plain gRPC and one HTTP/1.1 port for gRPC-Web.
/// </summary>
public sealed class GrpcTestServer : IAsyncDisposable
{
    /// <summary>
    /// The running host, owned by this instance; it is released only in DisposeAsync.
    /// </summary>
    private readonly WebApplication _app;

    /// <summary>
    /// Private, so instances come only from Start, after the host is listening on both ports.
    /// </summary>
    private GrpcTestServer(WebApplication app, int grpcPort, int webPort)
    {
        _app = app;
        GrpcEndpoint = $"http://127.0.0.1:{grpcPort}";
        WebEndpoint = $"http://127.0.0.1:{webPort}";
    }

    public string GrpcEndpoint { get; }

    public string WebEndpoint { get; }

    public static async Task<GrpcTestServer> Start()
    {
        // FreePort releases each port before returning, which leaves Kestrel free to bind it
        // below.
        int grpcPort = Loopback.FreePort(), webPort = Loopback.FreePort();
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.ConfigureKestrel(k =>
        {
            // Cleartext HTTP/2 only, so plain gRPC clients connect here with prior-knowledge
            // HTTP/2; gRPC-Web over HTTP/1.1 uses the second port.
            k.Listen(IPAddress.Loopback, grpcPort, o => o.Protocols = HttpProtocols.Http2);
            k.Listen(IPAddress.Loopback, webPort, o => o.Protocols = HttpProtocols.Http1);
        });
        builder.Services.AddGrpc();
        builder.Services.AddGrpcReflection();

        var app = builder.Build();
        // DefaultEnabled lets every mapped service accept gRPC-Web without opting in one by one.
        app.UseGrpcWeb(new GrpcWebOptions { DefaultEnabled = true });
        app.MapGrpcService<TestServiceImpl>();
        app.MapGrpcReflectionService();
        // StartAsync completes once the server listens, so the endpoints work as soon as Start
        // returns.
        await app.StartAsync();
        return new GrpcTestServer(app, grpcPort, webPort);
    }

    public async ValueTask DisposeAsync()
    {
        await _app.StopAsync();
        await _app.DisposeAsync();
    }

    /// <summary>
    /// Replies "hello NAME" with the request's map and timestamp, echoes the metadata "x-test" and
    /// "x-data-bin" as headers and sends a trailer.
    /// </summary>
    private class TestServiceImpl : TestService.TestServiceBase
    {
        public override async Task<TestReply> Unary(TestRequest request, ServerCallContext context)
        {
            await Prepare(request, context);
            return Reply(request);
        }

        public override async Task ServerStream(TestRequest request, IServerStreamWriter<TestReply> responseStream, ServerCallContext context)
        {
            await Prepare(request, context);
            // Each message carries only Name and its index; for Name "x" the stream is "hello x
            // 0", "hello x 1", "hello x 2".
            for (var i = 0; i < 3; i++)
            {
                await responseStream.WriteAsync(new TestReply { Message = $"hello {request.Name} {i}" });
            }
        }

        public override async Task<TestReply> ClientStream(IAsyncStreamReader<TestRequest> requestStream, ServerCallContext context)
        {
            var names = new List<string>();
            // All requests are read before Prepare, so headers and the trailer come after the
            // client finishes sending. The empty request gives DelayMs 0 and Fail false, so this
            // method never delays or fails. Names "a" and "b" give "hello a,b"; with no requests
            // the reply is "hello ".
            await foreach (var request in requestStream.ReadAllAsync())
            {
                names.Add(request.Name);
            }

            await Prepare(new TestRequest(), context);
            return new TestReply { Message = "hello " + string.Join(",", names) };
        }

        public override async Task Duplex(IAsyncStreamReader<TestRequest> requestStream, IServerStreamWriter<TestReply> responseStream, ServerCallContext context)
        {
            // Prepare runs with an empty request before any read, so response headers go out first
            // and the call never delays or fails; each request is answered as soon as it arrives.
            await Prepare(new TestRequest(), context);
            await foreach (var request in requestStream.ReadAllAsync())
            {
                await responseStream.WriteAsync(Reply(request));
            }
        }

        private static async Task Prepare(TestRequest request, ServerCallContext context)
        {
            // The delay observes call cancellation, so a client deadline or cancel during the wait
            // ends it with an exception instead of a reply.
            await Task.Delay(request.DelayMs, context.CancellationToken);
            // The failure is thrown before headers are written, so a failing call gets the error
            // status without the echoed headers or the trailer.
            if (request.Fail)
            {
                // ToRpcException carries the code, the message and the packed BadRequest detail,
                // so clients can unpack the field violation.
                throw new Google.Rpc.Status
                {
                    Code = (int)Code.InvalidArgument,
                    Message = "name is invalid",
                    Details = { Any.Pack(new BadRequest { FieldViolations = { new BadRequest.Types.FieldViolation { Field = "name", Description = "too short" } } }) },
                }.ToRpcException();
            }

            var headers = new Metadata();
            // Only these two keys are copied; the "-bin" suffix marks binary metadata, and copying
            // the whole entry keeps it binary.
            foreach (var entry in context.RequestHeaders.Where(e => e.Key is "x-test" or "x-data-bin"))
            {
                headers.Add(entry);
            }

            // Headers are flushed explicitly so they reach the client before any streamed message;
            // the trailer goes out when the call ends.
            await context.WriteResponseHeadersAsync(headers);
            context.ResponseTrailers.Add("x-trailer", "done");
        }

        /// <summary>
        /// Text and Number are joined with no separator: Name "a", Text "x" and Number 5 give
        /// "hello a x5".
        /// </summary>
        private static TestReply Reply(TestRequest request) => new()
        {
            Message = $"hello {request.Name} {request.Text}{request.Number}",
            Counts = { request.Counts },
            At = request.At,
        };
    }
}
