/*
 * Exercises gRPC support end to end against a local test server: importing service definitions
 * from server reflection, a proto file and a descriptor set, invoking every call shape over plain
 * gRPC and the web modes, and turning grpcurl and curl text into operations. InitializeAsync
 * starts the server, opens a project and imports once via reflection, keeping the stream id that
 * NewOperation attaches new operations to. Each helper resolves its service from a new DI scope
 * through Run, and that scope is disposed once the call ends. Invoke drives an invoker in a fixed
 * order, Start, one SendRequest per request and then Complete, and collects every message it
 * pushes.
 */
using Belvara.Core.Api.Invoker;
using Belvara.Core.Api.Operations;
using Belvara.Data.Api.Extensions;
using Belvara.Data.Api.Models;
using Belvara.Data.Models;
using Belvara.Grpc.Core;
using Belvara.Grpc.Core.Importer.ProtoFile;
using Belvara.Grpc.Core.Importer.ProtoFileDescriptorSet;
using Belvara.Grpc.Core.Importer.ServerReflection;
using Belvara.Grpc.Core.Invoker;
using Belvara.Grpc.Core.Operations;
using Belvara.Grpc.Core.TextImporter;
using Belvara.Grpc.Core.TextImporter.GrpCurl;
using Belvara.Grpc.Core.Tracing;
using Belvara.Grpc.Data.Models;
using Belvara.Grpc.Data.Models.Importer;
using Belvara.Tests.Core;
using Belvara.Tests.Grpc.Proto;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using GrpcOperation = Belvara.Data.Api.Models.IOperationWithDetail<Belvara.Grpc.Data.Models.GrpcOperationDetail, Belvara.Grpc.Data.Models.GrpcRequest>;

namespace Belvara.Tests.Grpc;

public sealed class GrpcTests : IAsyncLifetime
{
    private const string Service = "belvara.test.TestService";
    /// <summary>
    /// Shared request body; it is sent unchanged to every call shape, and delayMs is an explicit
    /// JSON null rather than an absent field.
    /// </summary>
    private const string Request = """{"name": "bob", "counts": {"a": 1}, "text": "t", "at": "2020-01-01T00:00:00Z", "delayMs": null}""";

    /// <summary>
    /// The host is built with the gRPC core services added, so importers, factories and the
    /// template provider can be resolved from its scopes.
    /// </summary>
    private readonly CoreTestHost _host = new(configure: s => s.AddBelvaraGrpcCore());
    private AsyncServiceScope _scope;
    private GrpcTestServer _server = null!;
    /// <summary>
    /// Id of the reflection import stream from InitializeAsync; NewOperation passes it to the
    /// operation factory.
    /// </summary>
    private Guid _streamId;

    /// <summary>
    /// The server must be running before the reflection import, because that import queries the
    /// server's gRPC endpoint.
    /// </summary>
    public async Task InitializeAsync()
    {
        _server = await GrpcTestServer.Start();
        _scope = await _host.OpenNewProject();
        _streamId = (await ImportViaReflection()).Id;
    }

    /// <summary>
    /// Teardown runs in reverse order of setup: server, then project scope, then host.
    /// </summary>
    public async Task DisposeAsync()
    {
        await _server.DisposeAsync();
        await _scope.DisposeAsync();
        _host.Dispose();
    }

    [Theory]
    [InlineData("reflection")]
    [InlineData("proto")]
    [InlineData("descriptorSet")]
    public async Task Import_ListsTheServiceMethodsAsMissingOperations(string source)
    {
        // Each branch yields (OperationPath, ImportId) pairs; results are turned into lists inside
        // the scoped lambda, so enumeration finishes before Run disposes the importer's scope.
        IEnumerable<(string OperationPath, string ImportId)> missing = source switch
        {
            "reflection" => await Run<GrpcServerReflectionImporter, IEnumerable<(string, string)>>(
                async x => x.BuildMissingOperations(await ImportViaReflection(), []).ToList()),
            "proto" => await Import<ProtoFileImporter, ProtoFileImporterOptions>(new()
            {
                Files = [CopyProtoFile()],
                ImportPaths = [Path.Join(_host.Root, "protos")],
            }),
            _ => await Import<ProtoFileDescriptorSetImporter, ProtoFileDescriptorSetImporterOptions>(new()
            {
                Files = [WriteDescriptorSet()],
            }),
        };

        var expected = new[] { "Unary", "ServerStream", "ClientStream", "Duplex" }.Select(m => $"{Service}.{m}");
        // xUnit's Superset requires the returned ids to include all four TestService methods,
        // while still allowing extra methods the source may list.
        Assert.Superset(expected.ToHashSet(), missing.Select(x => x.ImportId).ToHashSet());
        // The operation path splits the package on dots and appends service and method, so
        // belvara.test.TestService.Unary becomes belvara/test/TestService/Unary with the OS
        // separator.
        Assert.Contains(missing, x => x.OperationPath == Path.Join("belvara", "test", "TestService", "Unary"));
    }

    [Fact]
    public async Task Import_DescriptorSetWithImportCycle_ListsTheOtherFilesMethods()
    {
        // The set holds the real test service plus b.proto and c.proto, which depend on each
        // other; b.proto also names timestamp.proto, which is not in the set.
        var set = new FileDescriptorSet();
        set.File.Add(FileDescriptorProto.Parser.ParseFrom(TestServiceReflection.Descriptor.SerializedData));
        set.File.Add(new FileDescriptorProto { Name = "b.proto", Dependency = { "google/protobuf/timestamp.proto", "c.proto" } });
        set.File.Add(new FileDescriptorProto { Name = "c.proto", Dependency = { "b.proto" } });
        var path = Path.Join(_host.Root, "cycle.pb");
        File.WriteAllBytes(path, set.ToByteArray());

        var missing = await Import<ProtoFileDescriptorSetImporter, ProtoFileDescriptorSetImporterOptions>(new() { Files = [path] });

        // Passes when the dependency cycle and the absent timestamp file still let the TestService
        // methods be listed.
        Assert.Contains(missing, x => x.Item2 == $"{Service}.Unary");
    }

    /// <summary>
    /// Expected response counts per shape: Unary 1, ServerStream 3, ClientStream 1 and Duplex 2,
    /// the last being the same as the two requests NewOperation adds for streamed requests.
    /// </summary>
    [Theory]
    [InlineData("Unary", GrpcMode.Grpc, 1)]
    [InlineData("ServerStream", GrpcMode.Grpc, 3)]
    [InlineData("ClientStream", GrpcMode.Grpc, 1)]
    [InlineData("Duplex", GrpcMode.Grpc, 2)]
    [InlineData("Unary", GrpcMode.GrpcWeb, 1)]
    [InlineData("ServerStream", GrpcMode.GrpcWebText, 3)]
    public async Task Invoke_EachCallShape_ReportsHeadersResponsesAndTrailers(string method, GrpcMode mode, int responseCount)
    {
        var operation = NewOperation(method, mode, Request);
        // The -bin suffix marks binary gRPC metadata; the header assertions expect both entries
        // back with the same text, including the base64 value.
        operation.Details.Metadata = [new() { Key = "x-test", Value = "1" }, new() { Key = "x-data-bin", Value = "AQI=" }];

        var messages = await Invoke(operation);

        var headers = Assert.Single(messages.OfType<GrpcResponseHeaders>()).Header;
        Assert.Contains(headers, h => h is { Key: "x-test", Value: "1" });
        Assert.Contains(headers, h => h is { Key: "x-data-bin", Value: "AQI=" });
        var responses = messages.OfType<GrpcResponseMessage>().Select(m => m.JsonContent).ToList();
        Assert.Equal(responseCount, responses.Count);
        Assert.All(responses, r => Assert.Contains("hello bob", r));
        var trailers = Assert.Single(messages.OfType<GrpcResponseTrailers>());
        // The status detail is used as the assertion message, so a failed call reports the
        // server's reason.
        Assert.True(trailers.Status.Ok, trailers.Status.Detail);
        Assert.Contains(trailers.Trailer, t => t is { Key: "x-trailer", Value: "done" });
        // Trailers must come last, after every header and response message.
        Assert.IsType<GrpcResponseTrailers>(messages[^1]);
        if (method == "Unary")
        {
            // The JSON request went through the map, the oneof, the well-known type and a null field, and back.
            Assert.Contains("\"a\": 1", responses[0]);
            Assert.Contains("\"2020-01-01T00:00:00Z\"", responses[0]);
            Assert.Contains("hello bob t", responses[0]);
        }
    }

    /// <summary>
    /// The first case expects gRPC status 3 (INVALID_ARGUMENT) with a rich error detail; the second
    /// sets a 200ms timeout on a 3000ms delay and expects status 4 (DEADLINE_EXCEEDED) with no
    /// responses.
    /// </summary>
    [Theory]
    [InlineData("""{"name": "x", "fail": true}""", null, 3, "too short")]
    [InlineData("""{"name": "x", "delayMs": 3000}""", "200ms", 4, null)]
    public async Task Invoke_FailingCall_ReportsItsStatus(string json, string? timeout, int statusCode, string? richErrorDetail)
    {
        var operation = NewOperation("Unary", GrpcMode.Grpc, json);
        operation.Details.Timeout = timeout;

        var messages = await Invoke(operation);

        Assert.Equal(statusCode, messages.OfType<GrpcResponseTrailers>().Last().Status.StatusCode);
        var responses = messages.OfType<GrpcResponseMessage>().ToList();
        if (richErrorDetail == null)
        {
            Assert.Empty(responses);
        }
        else
        {
            // The google.rpc.Status from the trailers is shown as a response, its details included.
            var status = Assert.Single(responses).JsonContent;
            Assert.Contains("type.googleapis.com/google.rpc.BadRequest", status);
            Assert.Contains(richErrorDetail, status);
        }
    }

    [Fact]
    public async Task TextImport_GrpcurlWithPlaintext_BecomesACallableOperation()
    {
        var port = new Uri(_server.GrpcEndpoint).Port;
        // The $$ raw string keeps the JSON's single braces literal, while {{port}} and {{Service}}
        // are interpolated.
        var command = $$"""grpcurl -plaintext -H 'x-test: 7' -d '{"name": "bob"}' 127.0.0.1:{{port}} {{Service}}/Unary""";

        var operation = await Run<GrpCurlTextImporter, GrpcOperation>(x => Task.FromResult(x.CreateOperation(command)));

        // The importer builds the endpoint from host, port and -plaintext, and it must match the
        // server's plain gRPC endpoint.
        Assert.Equal(_server.GrpcEndpoint, operation.Details.Endpoint);
        Assert.Equal(OperationType.Unary, operation.OperationType);
        var messages = await Invoke(operation);
        Assert.Contains("hello bob", Assert.Single(messages.OfType<GrpcResponseMessage>()).JsonContent);
        Assert.Contains(Assert.Single(messages.OfType<GrpcResponseHeaders>()).Header, h => h is { Key: "x-test", Value: "7" });
    }

    [Fact]
    public async Task TextImport_CurlGrpcWebTextWithFrameHeader_KeepsTheRequest()
    {
        var message = new TestRequest { Name = "bob" }.ToByteArray();
        // gRPC-web framing: one flag byte 0 and a four-byte big-endian length, with only the low
        // byte set, so this holds for messages under 256 bytes; a 5-byte message gets the prefix
        // 0,0,0,0,5, and the frame is then base64 encoded for grpc-web-text.
        var body = Convert.ToBase64String([0, 0, 0, 0, (byte)message.Length, .. message]);
        var command = $"curl '{_server.WebEndpoint}/{Service}/Unary' -H 'Content-Type: application/grpc-web-text' --data-raw '{body}'";

        var operation = await Run<CurlGrpcWebTextImporter, GrpcOperation>(x => Task.FromResult(x.CreateOperation(command)));

        // The request only holds the name if the importer stripped the frame header and decoded
        // the message into JSON.
        Assert.Contains("\"name\": \"bob\"", operation.Requests[0].JsonContent);
    }

    /// <summary>
    /// Builds an operation of invoker "grpc" tied to the reflection stream, fills it from the
    /// template for the method's import id, and targets the plain endpoint for Grpc and the web
    /// endpoint for both web modes.
    /// </summary>
    private GrpcOperation NewOperation(string method, GrpcMode mode, string json)
    {
        using var scope = _host.Services.CreateScope();
        var operation = scope.ServiceProvider.GetRequiredService<IOperationFactory<GrpcOperationDetail, GrpcRequest>>().Create("grpc", _streamId);
        scope.ServiceProvider.GetRequiredService<GrpcOperationTemplateProvider>().ApplyTemplate(operation, $"{Service}.{method}");
        operation.Details.Endpoint = mode == GrpcMode.Grpc ? _server.GrpcEndpoint : _server.WebEndpoint;
        operation.Details.Mode = mode;
        // Shapes with streamed requests get two copies of the JSON, the rest get one.
        var requestCount = operation.OperationType.HasStreamedRequests() ? 2 : 1;
        for (var i = 0; i < requestCount; i++)
        {
            operation.AddRequest(new GrpcRequest { JsonContent = json });
        }

        return operation;
    }

    private async Task<List<InvokerMessage>> Invoke(GrpcOperation operation)
    {
        using var scope = _host.Services.CreateScope();
        var factory = scope.ServiceProvider.GetRequiredService<IOperationInvokerFactory<GrpcOperationDetail, AbstractGrpcInvoker, GrpcRequest, GrpcInvokerTracer>>();
        // The tracer is made for this operation and reads the system clock.
        var tracer = new GrpcInvokerTracerFactory(TimeProvider.System).NewInvokerTracer(operation);
        var invoker = await factory.NewInvoker(operation, tracer, CancellationToken.None);
        var messages = new List<InvokerMessage>();
        // Adds are made under a lock, so listener calls that overlap cannot corrupt the list.
        invoker.SetMessageListener(m =>
        {
            lock (messages)
            {
                messages.Add(m);
            }
        });
        try
        {
            await invoker.Start();
            foreach (var request in operation.Requests)
            {
                await invoker.SendRequest(request);
            }

            await invoker.Complete();
        }
        finally
        {
            // Disposal sits in finally, so the invoker is released even when Start, a send or
            // Complete throws.
            invoker.Dispose();
        }

        return messages;
    }

    /// <summary>
    /// Imports with the importer's second argument set to false; the returned stream carries the Id
    /// that InitializeAsync keeps.
    /// </summary>
    private async Task<ImportStream<GrpcServerReflectionImporterOptions>> ImportViaReflection()
    {
        var stream = new ImportStream<GrpcServerReflectionImporterOptions> { Options = { Endpoint = _server.GrpcEndpoint } };
        await Run<GrpcServerReflectionImporter>(x => x.Import(stream, false));
        return stream;
    }

    /// <summary>
    /// Shared by the proto-file and descriptor-set importers; it runs the import and then lists the
    /// missing operations within the same scope.
    /// </summary>
    private Task<IEnumerable<(string, string)>> Import<TImporter, TOptions>(TOptions options)
        where TImporter : Belvara.Grpc.Core.Importer.BaseGrpcImporter<TOptions>
        where TOptions : new()
    {
        var stream = new ImportStream<TOptions> { Options = options };
        return Run<TImporter, IEnumerable<(string, string)>>(async x =>
        {
            await x.Import(stream, false);
            return x.BuildMissingOperations(stream, []).ToList();
        });
    }

    /// <summary>
    /// The proto file goes below an import path, next to nothing else; its import of a well-known
    /// type is found by the parser itself.
    /// </summary>
    private string CopyProtoFile()
    {
        // The file lands at belvara/test_service.proto relative to the protos import path, the
        // directory that the proto test passes as ImportPaths.
        var path = Path.Join(_host.Root, "protos", "belvara", "test_service.proto");
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.Copy(Path.Join(AppContext.BaseDirectory, "Grpc", "test_service.proto"), path);
        return path;
    }

    /// <summary>
    /// Writes a set holding only the test service's own descriptor, taken from the generated C#
    /// code, and returns its path.
    /// </summary>
    private string WriteDescriptorSet()
    {
        var set = new FileDescriptorSet();
        set.File.Add(FileDescriptorProto.Parser.ParseFrom(TestServiceReflection.Descriptor.SerializedData));
        var path = Path.Join(_host.Root, "test_service.pb");
        File.WriteAllBytes(path, set.ToByteArray());
        return path;
    }

    /// <summary>
    /// Resolves T from a new scope and keeps that scope alive until the action's task completes.
    /// </summary>
    private async Task Run<T>(Func<T, Task> action) where T : notnull
    {
        using var scope = _host.Services.CreateScope();
        await action(scope.ServiceProvider.GetRequiredService<T>());
    }

    private async Task<TResult> Run<T, TResult>(Func<T, Task<TResult>> action) where T : notnull
    {
        using var scope = _host.Services.CreateScope();
        return await action(scope.ServiceProvider.GetRequiredService<T>());
    }
}
