/*
 * Tests REST operations end to end against an HttpListener on a free loopback port.
 * InitializeAsync starts the listener with a background Serve loop, opens a fresh project and adds
 * a "dev" environment whose baseUrl points at the listener and whose token is t-1. Operations use
 * the "{{ env.baseUrl }}" and "{{ env.token }}" templates, which resolve to those values. Serve
 * records each request in _received and answers by path. Tests build operations with
 * CreateOperation and run them with Invoke. They then assert on what the server received and on
 * the invoker messages. OpenAPI and curl imports are covered too.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Text;
using System.Text.Json;
using Belvara.Common.Utils;
using Belvara.Core.Auth;
using Belvara.Core.Auth.Handler.Basic;
using Belvara.Core.Environments;
using Belvara.Core.Importer;
using Belvara.Core.Invoker;
using Belvara.Core.Operations;
using Belvara.Core.TextImporter;
using Belvara.Data.Api.Models;
using Belvara.Data.Models;
using Belvara.Rest.Core;
using Belvara.Rest.Core.Models;
using Belvara.Rest.Core.Operations;
using Belvara.Rest.Data.Models;
using Belvara.Rest.Data.Models.Importer;
using Belvara.Rest.Data.Models.RequestContent;
using Belvara.Tests.Core;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using RestOperation = Belvara.Data.Api.Models.IOperationWithDetail<Belvara.Rest.Data.Models.RestOperationDetail, Belvara.Rest.Data.Models.RestRequest>;

namespace Belvara.Tests.Rest;

public sealed class RestTests : IAsyncLifetime
{
    /// <summary>
    /// POST /pets takes a JSON body whose schema gives example values, and GET /pets/{id} has an
    /// integer path parameter. Serve returns the same document with "pets" replaced by "dogs".
    /// </summary>
    private const string OpenApiJson = """
        {"openapi":"3.0.1","info":{"title":"pets","version":"1"},"paths":{
          "/pets":{"post":{"requestBody":{"content":{"application/json":{"schema":{"type":"object",
            "properties":{"name":{"type":"string","example":"rex"},"age":{"type":"integer","example":3}}}}}},
            "responses":{"200":{"description":"ok"}}}},
          "/pets/{id}":{"get":{"parameters":[{"name":"id","in":"path","required":true,"schema":{"type":"integer"}}],
            "responses":{"200":{"description":"ok"}}}}}}
        """;

    private readonly HttpListener _listener = new();
    /// <summary>
    /// Concurrent because Serve enqueues on another thread while the test reads. Each entry is the
    /// method, the path with query, the headers and the body.
    /// </summary>
    private readonly ConcurrentQueue<(string Method, string Url, WebHeaderCollection Headers, string Body)> _received = new();
    private readonly CoreTestHost _host = new(configure: services => services.AddBelvaraRestCore());
    private AsyncServiceScope _scope;
    private string _baseUrl = null!;

    private string ProjectDir => Path.Join(_host.Root, "project");

    public async Task InitializeAsync()
    {
        // The port is released before the listener binds it.
        _baseUrl = $"http://127.0.0.1:{Loopback.FreePort()}";
        _listener.Prefixes.Add(_baseUrl + "/");
        _listener.Start();
        // Serve is left running unawaited; it ends once DisposeAsync closes the listener.
        _ = Serve();

        _scope = await _host.OpenNewProject();
        await Get<EnvironmentService>().AddEnvironment(
            EnvironmentServiceTests.NewEnvironment("dev", $$"""{"baseUrl":"{{_baseUrl}}","token":"t-1"}"""));
    }

    public async Task DisposeAsync()
    {
        // Closing the listener makes the pending GetContextAsync throw, which ends Serve.
        _listener.Close();
        await _scope.DisposeAsync();
        _host.Dispose();
    }

    [Fact]
    public async Task Invoke_GetAndJsonPost_TemplatedWithBasicAuth_ResponseSavedAndLoaded()
    {
        // This basic auth config is referenced by id from the "get" operation only.
        var auth = await Get<AuthService>().AddAuth(new AuthConfig("basic", "basic")
        {
            Options = JsonUtil.SerializeToElement(new BasicAuthOptions { Username = "user", Password = "pw" }),
        });
        await CreateOperation("get", op =>
        {
            // The template header is expected to arrive as "t-1".
            op.Details.Headers = [new RestKeyValueEntry { Key = "X-Token", Value = "{{ env.token }}" }];
            op.AuthId = auth.Id;
        });
        await CreateOperation("post", op =>
        {
            op.Details.Method = "POST";
            op.Requests[0].ContentType = RestRequestContentType.Json;
            // Templates are resolved in the body text too, so the server receives {"name":"t-1"}.
            op.Requests[0].Content = """{"name":"{{ env.token }}"}""";
        });

        var getMessages = await Invoke("get");
        var postMessages = await Invoke("post");

        // Single also proves that exactly one GET arrived; "/echo?q=1" comes from
        // CreateOperation's defaults.
        var (_, url, headers, _) = _received.Single(x => x.Method == "GET");
        Assert.Equal("/echo?q=1", url);
        Assert.Equal("t-1", headers["X-Token"]);
        // The exact Basic header expected for the configured username and password.
        Assert.Equal("Basic dXNlcjpwdw==", headers["Authorization"]);
        var post = _received.Single(x => x.Method == "POST");
        Assert.Equal("""{"name":"t-1"}""", post.Body);
        Assert.StartsWith("application/json", post.Headers["Content-Type"]);

        var responseHeaders = getMessages.OfType<RestResponseHeaders>().Single();
        // The server's application/json is parsed as Json, and the X-Served header that Serve sets
        // appears among the response headers.
        Assert.Equal((200, RestResponseContentType.Json), (responseHeaders.Status.StatusCode, responseHeaders.ContentType.Parsed));
        Assert.Contains(responseHeaders.Headers, h => h is { Key: "X-Served", Value: "yes" });
        Assert.Single(postMessages.OfType<RestResponseMessage>());

        var response = getMessages.OfType<RestResponseMessage>().Single();
        var loader = Get<RestResponseLoader>();
        // The raw response is stored exactly as the server sent it; the formatted form is
        // pretty-printed with a space after the colon.
        Assert.Equal("""{"method":"GET"}""", await loader.LoadRawResponse(response.Location));
        var formatted = await loader.LoadFormattedResponse(response.Location, RestResponseContentType.Json);
        Assert.Contains("\"method\": \"GET\"", formatted);
        var file = Path.Join(_host.Root, "saved.json");
        // Saving in formatted mode must write the same text that LoadFormattedResponse returned.
        await loader.SaveResponseToFile(response.Location, file, RestResponseContentType.Json, RestResponseFormat.Formatted);
        Assert.Equal(formatted, await File.ReadAllTextAsync(file));
    }

    [Fact]
    public async Task Invoke_MultipartAndUrlEncodedBodies_ReachServerAsSent()
    {
        // The multipart file entry below names this file by a path relative to the project
        // directory.
        await File.WriteAllTextAsync(Path.Join(ProjectDir, "upload.txt"), "file-content");
        await CreateOperation("multipart", op =>
        {
            op.Details.Method = "POST";
            op.Requests[0].ContentType = RestRequestContentType.Multipart;
            op.Requests[0].Content = new MultipartRequestContent
            {
                Entries =
                [
                    new() { Name = "text", Type = MultipartRequestContentType.Raw, TextContent = new() { Content = "{{ env.token }}" } },
                    new() { Name = "upload", Type = MultipartRequestContentType.File, FileContent = new() { Path = "upload.txt" } },
                    new() { Name = "json", Type = MultipartRequestContentType.Raw, ContentType = "application/json", TextContent = new() { Content = "{}" } },
                ],
            };
        });
        await CreateOperation("form", op =>
        {
            op.Details.Method = "PUT";
            op.Requests[0].ContentType = RestRequestContentType.UrlEncodedForm;
            op.Requests[0].Content = new UrlEncodedFormRequestContent
            {
                Entries = [new() { Key = "a", Value = "1 2" }, new() { Key = "skip", Value = "x", Ignored = true }, new() { Key = "b", Value = "&" }],
            };
        });

        await Invoke("multipart");
        await Invoke("form");

        var multipart = _received.Single(x => x.Method == "POST");
        Assert.StartsWith("multipart/form-data; boundary=", multipart.Headers["Content-Type"]);
        // The blank line right after "name=text" shows the text part has no Content-Type header,
        // and its template resolves to t-1.
        Assert.Contains("name=text\r\n\r\nt-1\r\n", multipart.Body);
        // The file part takes its filename from the entry's path.
        Assert.Contains("name=upload; filename=upload.txt", multipart.Body);
        Assert.Contains("\r\n\r\nfile-content\r\n", multipart.Body);
        // Only the json part sets an explicit content type, and it must appear in the body.
        Assert.Contains("Content-Type: application/json\r\n", multipart.Body);
        var form = _received.Single(x => x.Method == "PUT");
        Assert.Equal("application/x-www-form-urlencoded", form.Headers["Content-Type"]);
        Assert.Equal("a=1+2&b=%26", form.Body);
    }

    [Fact]
    public async Task Invoke_ServerSentEvents_ArriveAsStreamMessages()
    {
        // Overriding only the path keeps the templated endpoint, so the request still goes to the
        // local listener.
        await CreateOperation("sse", op => op.Details.Path = "/sse");

        var events = (await Invoke("sse")).OfType<RestStreamedEventMessage>().ToList();

        Assert.Equal(2, events.Count);
        // The first event has an id, an event name and JSON data, guessed as Json; the second has
        // only data, so its event name is null.
        Assert.Equal(("1", "tick", """{"n":1}""", RestResponseContentType.Json), (events[0].Id, events[0].Event, events[0].Data, events[0].GuessedContentType));
        Assert.Equal((null, "two"), (events[1].Event, events[1].Data));

        // The same two events separated by CRLF instead of LF must parse the same way.
        await CreateOperation("sse-crlf", op => op.Details.Path = "/sse-crlf");
        var crlfEvents = (await Invoke("sse-crlf")).OfType<RestStreamedEventMessage>();
        Assert.Equal(["one", "two"], crlfEvents.Select(e => e.Data));
    }

    [Fact]
    public async Task Invoke_ClosedPort_GivesErrorMessage()
    {
        // A fresh free port with nothing listening on it, so the connection is refused.
        await CreateOperation("closed", op => op.Details.Endpoint = $"http://127.0.0.1:{Loopback.FreePort()}");

        var messages = new List<InvokerMessage>();
        // Invoke rethrows the HttpRequestException, but the messages collected before the failure
        // stay in the list passed in.
        await Assert.ThrowsAsync<HttpRequestException>(() => Invoke("closed", messages));

        var error = Assert.Single(messages.OfType<RestErrorDetailsMessage>());
        Assert.Contains("refused", error.Message, StringComparison.OrdinalIgnoreCase);
        // A failed connection produces an error message and no response message.
        Assert.Empty(messages.OfType<RestResponseMessage>());
    }

    [Fact]
    public async Task Import_OpenApiFileAndUrl_CreateOperationsWithExampleBodies_CurlBecomesOperation()
    {
        await File.WriteAllTextAsync(Path.Join(ProjectDir, "pets.json"), OpenApiJson);
        var importer = Get<ImporterService>();
        ImportStream[] streams =
        [
            new ImportStream<OpenApiFileImporterOptions> { Options = new() { Path = "pets.json" } },
            new ImportStream<OpenApiUrlImporterOptions> { Options = new() { Url = "{{ env.baseUrl }}/openapi.json" } },
        ];
        // The URL serves the same document with other paths: an import stream skips operations that exist already.
        foreach (var (stream, name, resource) in streams.Zip(["OpenApiFileImporter", "OpenApiUrlImporter"], ["pets", "dogs"]))
        {
            (stream.Name, stream.ImporterName, stream.CreateMissingOperations, stream.CreateMissingOperationsDirectory) = (name, name, true, name);
            await importer.CreateImportStream(stream);
            await importer.RunImporter(stream.Id, false);

            // A POST operation is named by its method and resource and sits at the directory root.
            var post = await Load(Path.Join(name, "POST " + resource));
            Assert.Equal(("POST", "/" + resource, stream.Id), (post.Details.Method, post.Details.Path, post.ImportStreamId));
            Assert.Equal(RestRequestContentType.Json, post.Requests[0].ContentType);
            // The schema's example values become the JSON body.
            Assert.Equal(("rex", 3), (JsonDocument.Parse((string)post.Requests[0].Content!).RootElement.GetProperty("name").GetString(),
                JsonDocument.Parse((string)post.Requests[0].Content!).RootElement.GetProperty("age").GetInt32()));
            // The GET operation sits in a subfolder named after the resource and is named "GET
            // {id}".
            var get = await Load(Path.Join(name, resource, "GET {id}"));
            Assert.Equal(("GET", $"/{resource}/{{id}}", "id"), (get.Details.Method, get.Details.Path, get.Details.PathParams!.Single().Key));
        }

        // An edited file is imported again, also where the importer may use its cache.
        await File.WriteAllTextAsync(Path.Join(ProjectDir, "pets.json"), OpenApiJson.Replace("pets", "cats"));
        // Rerunning the same stream after the edit must produce the new "cats" operation.
        await importer.RunImporter(streams[0].Id, true);
        Assert.Equal("/cats", (await Load(Path.Join("OpenApiFileImporter", "POST cats"))).Details.Path);

        // The curl URL is only parsed here; nothing is sent to it.
        await Get<TextImporterService>().Import("CurlRest",
            "curl 'http://127.0.0.1:9/a/b?q=1' -H 'X-A: b' -H 'Content-Type: application/json' --data-raw '{\"k\":1}'", "curl");

        var curl = await Load("curl");
        // POST is inferred from --data-raw, and the URL is split into endpoint, path and query.
        Assert.Equal(("POST", "http://127.0.0.1:9", "/a/b"), (curl.Details.Method, curl.Details.Endpoint, curl.Details.Path));
        Assert.Equal(("q", "1"), (curl.Details.QueryParams!.Single().Key, curl.Details.QueryParams!.Single().Value));
        Assert.Contains(curl.Details.Headers!, h => h is { Key: "X-A", Value: "b" });
        Assert.Equal((RestRequestContentType.Json, """{"k":1}"""), (curl.Requests[0].ContentType, curl.Requests[0].Content));
    }

    /// <summary>
    /// Creates a blank "rest" operation, gives it the defaults (templated endpoint, /echo, q=1),
    /// then applies configure, so configure can override any default before the operation is
    /// stored.
    /// </summary>
    private async Task CreateOperation(string name, Action<RestOperation> configure)
    {
        var operations = Get<OperationService>();
        await operations.CreateOperation("rest", name, null, null);
        var operation = await Load(name);
        operation.Details.Endpoint = "{{ env.baseUrl }}";
        operation.Details.Path = "/echo";
        operation.Details.QueryParams = [new RestKeyValueEntry { Key = "q", Value = "1" }];
        configure(operation);
        await operations.StoreOperation(operation);
    }

    private async Task<RestOperation> Load(string name)
        => (RestOperation)await Get<OperationService>().LoadOperationWithDetails(Path.Join(ProjectDir, name + ".krop"));

    private async Task<List<InvokerMessage>> Invoke(string name, List<InvokerMessage>? messages = null)
    {
        // A caller's list is filled in place, so its messages survive an exception from Run.
        messages ??= [];
        await using var scope = Get<InvokerScopeFactory>()
            .CreateOperationInvokerScope(Path.Join(ProjectDir, name + ".krop"), false);
        // The handler is attached before Run, so no message is missed.
        scope.ReceivedMessage += (_, e) => messages.Add(e.Message);
        await scope.Run();
        return messages;
    }

    private T Get<T>() where T : notnull => _scope.ServiceProvider.GetRequiredService<T>();

    private async Task Serve()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                // Once the listener is closed, GetContextAsync throws; any exception here ends the
                // loop.
                context = await _listener.GetContextAsync();
            }
            catch (Exception)
            {
                return;
            }

            var request = context.Request;
            // The whole body is read before responding and recorded as text.
            using var reader = new StreamReader(request.InputStream);
            _received.Enqueue((request.HttpMethod, request.Url!.PathAndQuery, (WebHeaderCollection)request.Headers, await reader.ReadToEndAsync()));
            // Routing uses only AbsolutePath, ignoring the query; any other path echoes the method
            // as JSON, for example {"method":"GET"}.
            var (contentType, text) = request.Url.AbsolutePath switch
            {
                "/openapi.json" => ("application/json", OpenApiJson.Replace("pets", "dogs")),
                "/sse" => ("text/event-stream", "id: 1\nevent: tick\ndata: {\"n\":1}\n\ndata: two\n\n"),
                "/sse-crlf" => ("text/event-stream", "data: one\r\n\r\ndata: two\r\n\r\n"),
                _ => ("application/json", $$"""{"method":"{{request.HttpMethod}}"}"""),
            };
            context.Response.ContentType = contentType;
            context.Response.Headers["X-Served"] = "yes";
            await context.Response.OutputStream.WriteAsync(Encoding.UTF8.GetBytes(text));
            // Closing the response completes it, so the client sees the end of the body.
            context.Response.Close();
        }
    }
}
