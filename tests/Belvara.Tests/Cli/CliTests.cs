/*
 * Drives the command-line app end to end. Each test passes an argument list to a fresh TestCliApp
 * and checks the exit code and both console streams. TestCliApp points the app's data directories
 * at the core host's root. The project, its environments, its operations and one collection are
 * prepared beforehand through the services of a single scope on that host. REST operations are
 * imported from curl text and called against an HttpListener. gRPC operations come from server
 * reflection against GrpcTestServer.
 */
using System.CommandLine;
using System.CommandLine.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Belvara.Cli;
using Belvara.Common;
using Belvara.Core;
using Belvara.Core.Environments;
using Belvara.Core.Importer;
using Belvara.Core.Operations;
using Belvara.Core.TextImporter;
using Belvara.Data.Api.FileSystem;
using Belvara.Data.Api.Models;
using Belvara.Data.Models;
using Belvara.Grpc.Core;
using Belvara.Grpc.Data.Models;
using Belvara.Grpc.Data.Models.Importer;
using Belvara.Rest.Core;
using Belvara.Tests.Core;
using Belvara.Tests.Grpc;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Belvara.Tests.Cli;

/// <summary>
/// Each command through CliApp with a test console, on the data directories of a temporary core
/// host that also prepares the project. Runs alone: a CLI run raises the static AppEvents.AppExiting.
/// </summary>
[Collection(nameof(CliTests))]
[CollectionDefinition(nameof(CliTests), DisableParallelization = true)]
public sealed class CliTests : IAsyncLifetime
{
    /// <summary>
    /// REST and gRPC core are both registered, so the CurlRest and GrpcServerReflection importers
    /// used below can be resolved.
    /// </summary>
    private readonly CoreTestHost _host = new(configure: s => s.AddBelvaraRestCore().AddBelvaraGrpcCore());
    /// <summary>
    /// Only tests that call StartRestServer start it; DisposeAsync closes it either way, before the
    /// scope and the host.
    /// </summary>
    private readonly HttpListener _listener = new();
    private AsyncServiceScope _scope;
    /// <summary>
    /// Set only by StartRestServer, so only tests that start the server may use it.
    /// </summary>
    private string _baseUrl = null!;

    /// <summary>
    /// Path given with -p; ImportCurl, ImportGrpcUnary and the collection file all write below the
    /// same project folder.
    /// </summary>
    private string Project => Path.Join(_host.Root, "project", "demo.krproj");

    /// <summary>
    /// dev is added before prod, and the tests expect it to be the active environment, listed first
    /// as "dev\nprod".
    /// </summary>
    public async Task InitializeAsync()
    {
        _scope = await _host.OpenNewProject();
        await AddEnvironment("dev");
        await AddEnvironment("prod");
    }

    public async Task DisposeAsync()
    {
        _listener.Close();
        await _scope.DisposeAsync();
        _host.Dispose();
    }

    /// <summary>
    /// None of these commands gets -p, so each must succeed and write nothing to the error stream.
    /// </summary>
    [Theory]
    [InlineData("version", @"^\d+\.\d+\.\d+\s*$")]
    [InlineData("exit-codes", @"4\s+ProjectNotFound")]
    [InlineData("help", @"exit-codes\s+Show exit codes")]
    [InlineData("collection", "invoke <Collections>")]
    [InlineData("environment", "set-active <EnvironmentName>")]
    [InlineData("operation", "invoke <Operations>")]
    [InlineData("project", "create <ProjectPath>")]
    public async Task CommandWithoutProject_PrintsItsOutput(string command, string expected)
    {
        var (code, output, error) = await Run(command);

        Assert.Equal(0, code);
        Assert.Matches(expected, output);
        Assert.Empty(error);
    }

    [Fact]
    public async Task Info_AddsTheProjectRowsOnlyWithAProject()
    {
        // Without -p only the general rows are printed; the project path and active environment
        // rows appear only with a project.
        var (code, output, _) = await Run("info");
        Assert.Equal(0, code);
        Assert.Contains("Version", output);
        Assert.DoesNotContain("Project path", output);

        (code, output, _) = await Run("info", "-p", Project);
        Assert.Equal(0, code);
        Assert.Matches(@"Project path\s+" + Regex.Escape(Project), output);
        Assert.Matches(@"Active environment name\s+dev", output);
    }

    [Fact]
    public async Task ProjectCreate_WritesTheProjectFile()
    {
        // The path has no extension, and the command is expected to add .krproj and take "api" as
        // the project name.
        var (code, output, _) = await Run("project", "create", Path.Join(_host.Root, "new", "api"));

        Assert.Equal(0, code);
        Assert.Equal($"Project api created at {Path.Join(_host.Root, "new", "api.krproj")}", output.Trim());
        Assert.True(File.Exists(Path.Join(_host.Root, "new", "api.krproj")));
    }

    [Fact]
    public async Task Environments_ListGetAndSetActive_UnknownNameGivesItsExitCode()
    {
        // Output normalizes line endings, so "dev\nprod" compares the same on every platform; the
        // second get-active shows that set-active was stored.
        Assert.Equal((0, "dev\nprod"), await Output("environment", "list", "-p", Project));
        Assert.Equal((0, "dev"), await Output("environment", "get-active", "-p", Project));
        Assert.Equal((0, "Active environment updated"), await Output("environment", "set-active", "-p", Project, "prod"));
        Assert.Equal((0, "prod"), await Output("environment", "get-active", "-p", Project));

        // An unknown environment name yields the EnvironmentNotFound exit code, and its message
        // goes to the error stream, not to standard output.
        var (code, _, error) = await Run("environment", "set-active", "-p", Project, "nope");
        Assert.Equal((int)ExitCodes.EnvironmentNotFound, code);
        Assert.Equal("The environment nope was not found.", error.Trim());
    }

    [Theory]
    [InlineData((int)ExitCodes.ProjectNotFound, "was not found", "environment", "list")]
    [InlineData(1, "Required argument missing for command: 'set-active'", "environment", "set-active")]
    public async Task MissingProjectAndParseError_GiveTheirExitCodeAndMessage(int exitCode, string message, params string[] command)
    {
        // -p names a path that does not exist. Listing gives ProjectNotFound, while set-active
        // without its environment name fails parsing with exit code 1.
        var (code, _, error) = await Run([.. command, "-p", Path.Join(_host.Root, "missing")]);

        Assert.Equal(exitCode, code);
        Assert.Contains(message, error);
    }

    [Fact]
    public async Task OperationInvoke_ReportsEachOperation_AndFailsWhenOneFailed()
    {
        StartRestServer();
        // The doubled braces in the interpolated string leave {{env.who}} in the curl text. With
        // dev active, whose who is "dev", the header is X-Env: dev and the server answers
        // {"env":"dev"}.
        await ImportCurl("hello", $"curl {_baseUrl}/hello -H 'X-Env: {{{{env.who}}}}'");
        await ImportCurl("fail", $"curl {_baseUrl}/fail");
        var report = Path.Join(_host.Root, "junit.xml");

        var (code, output, error) = await Run("operation", "invoke", "-p", Project, "-v", "--test-report-junit", report, "rest/**");

        // One failure among the operations makes the whole run exit with
        // OperationInvocationFailed; the successful one is still reported on standard output.
        Assert.Equal((int)ExitCodes.OperationInvocationFailed, code);
        Assert.Contains("rest/hello.krop: OK", output);
        Assert.Contains("""{"env":"dev"}""", output);
        Assert.Contains("rest/fail.krop: InternalServerError", error);
        Assert.Contains("1 of 2 operations failed", error);
        var suites = XDocument.Load(report).Root!.Elements("testsuite").ToList();
        // The report has one testsuite per operation, with fail before hello; the failures counts
        // are 1 and 0 in the same order.
        Assert.Equal(["rest/fail.krop", "rest/hello.krop"], suites.Select(s => (string)s.Attribute("name")!));
        Assert.Equal(["1", "0"], suites.Select(s => (string)s.Attribute("failures")!));
    }

    [Fact]
    public async Task CollectionInvoke_RunsItsRestAndGrpcOperations()
    {
        StartRestServer();
        await ImportCurl("hello", $"curl {_baseUrl}/hello");
        await using var grpc = await GrpcTestServer.Start();
        await ImportGrpcUnary(grpc.GrpcEndpoint);
        // The collection lists its operations by path relative to the project folder and is
        // invoked by its name without the .krcol extension.
        await File.WriteAllTextAsync(Path.Join(_host.Root, "project", "smoke.krcol"),
            """{"operations": ["rest/hello.krop", "grpc/belvara/test/TestService/Unary.krop"]}""");

        var (code, output, error) = await Run("collection", "invoke", "-p", Project, "-v", "smoke");

        Assert.Equal(0, code);
        Assert.Empty(error);
        Assert.Contains("Collection smoke.krcol", output);
        Assert.Contains("rest/hello.krop: OK", output);
        Assert.Contains("grpc/belvara/test/TestService/Unary.krop: OK", output);
        // "cli" is the request name that ImportGrpcUnary sets, so the unary reply contains "hello
        // cli".
        Assert.Contains("\"message\": \"hello cli", output);
        // -v traces both calls whole, from their start to their stop.
        Assert.Equal(2, Regex.Count(output, @"\] BelvaraCallStart"));
        Assert.Equal(2, Regex.Count(output, @"\] BelvaraCallStop"));
    }

    [Fact]
    public async Task OperationInvoke_TracesEachMessageOfEveryGrpcCallShape_AndReportsAnInvokerThatCannotStart()
    {
        await using var grpc = await GrpcTestServer.Start();
        await ImportGrpcUnary(grpc.GrpcEndpoint);
        // Each string is one request message, so ServerStream sends one, ClientStream three and
        // Duplex two.
        await SetRequests(grpc.GrpcEndpoint, "ServerStream", """{"name": "a"}""");
        await SetRequests(grpc.GrpcEndpoint, "ClientStream", """{"name": "a"}""", """{"name": "b"}""", """{"name": "c"}""");
        await SetRequests(grpc.GrpcEndpoint, "Duplex", """{"name": "a"}""", """{"name": "b"}""");

        var (code, output, error) = await Run("operation", "invoke", "-p", Project, "-v", "grpc/**");

        // The imported reflection service has no endpoint: its invoker fails before it starts, and
        // that is reported like any other failure.
        Assert.Equal((int)ExitCodes.OperationInvocationFailed, code);
        Assert.Contains("ServerReflectionInfo.krop: The endpoint", error);
        // The five operations are Unary, ServerStream, ClientStream, Duplex and the reflection
        // service's ServerReflectionInfo.
        Assert.Contains("1 of 5 operations failed", error);
        // The client-stream call joins its three names a, b and c into one reply.
        Assert.Contains("\"message\": \"hello a,b,c\"", output);
        // 1 + 1 + 3 + 2 messages are sent and 1 + 3 + 1 + 2 received, each traced within its call.
        var calls = Regex.Matches(output, @"\] BelvaraCallStart.*?\] BelvaraCallStop", RegexOptions.Singleline);
        Assert.Equal(4, calls.Count);
        Assert.Equal(7, calls.Sum(c => Regex.Count(c.Value, @"\] MessageSent")));
        Assert.Equal(7, calls.Sum(c => Regex.Count(c.Value, @"\] MessageReceived")));
    }

    private async Task<(int Code, string Out, string Error)> Run(params string[] args)
    {
        // Handlers left on the static event by the providers of earlier tests would run against
        // disposed providers; a program has only one.
        typeof(AppEvents).GetField(nameof(AppEvents.AppExiting), BindingFlags.Static | BindingFlags.NonPublic)!.SetValue(null, null);
        var console = new TestConsole();
        // A new app for each run builds its own service provider, so runs share only the files
        // under the host root.
        var code = await new TestCliApp(console, _host.Root).Run(args);
        return (code, console.Out.ToString()!, console.Error.ToString()!);
    }

    private async Task<(int, string)> Output(params string[] args)
    {
        var (code, output, _) = await Run(args);
        // Trimming and normalizing line endings lets tests compare whole outputs such as
        // "dev\nprod" on any platform.
        return (code, output.Trim().ReplaceLineEndings("\n"));
    }

    /// <summary>
    /// Resolves from the test's own scope, not from the CLI's provider; the two meet only through
    /// the files under the host root.
    /// </summary>
    private T Get<T>() where T : notnull => _scope.ServiceProvider.GetRequiredService<T>();

    private Task AddEnvironment(string name)
        => Get<EnvironmentService>().AddEnvironment(EnvironmentServiceTests.NewEnvironment(name, $$"""{"who":"{{name}}"}"""));

    /// <summary>
    /// The operation is written to project/rest/&lt;name&gt;.krop, the path the CLI later reports,
    /// such as rest/hello.krop.
    /// </summary>
    private Task ImportCurl(string name, string command)
        => Get<TextImporterService>().Import("CurlRest", command, Path.Join(_host.Root, "project", "rest", name + ".krop"));

    /// <summary>
    /// Server reflection creates the operations below "grpc"; the unary one gets the endpoint and a
    /// request of its own instead of the generated example.
    /// </summary>
    private async Task ImportGrpcUnary(string endpoint)
    {
        var importer = Get<ImporterService>();
        // Operations missing from the project are created under the "grpc" folder; SetRequests
        // expects them at grpc/belvara/test/TestService/<method>.krop.
        var stream = await importer.CreateImportStream(new ImportStream<GrpcServerReflectionImporterOptions>
        {
            Name = "reflection",
            ImporterName = "GrpcServerReflection",
            CreateMissingOperations = true,
            CreateMissingOperationsDirectory = "grpc",
            Options = { Endpoint = endpoint },
        });
        await importer.RunImporter(stream.Id, false);
        // This replaces the generated example request, so the unary call sends {"name": "cli"}.
        await SetRequests(endpoint, "Unary", """{"name": "cli"}""");
    }

    private async Task SetRequests(string endpoint, string method, params string[] requests)
    {
        var operations = Get<OperationService>();
        var path = Path.Join(_host.Root, "project", "grpc", "belvara", "test", "TestService", method + ".krop");
        // The cast assumes the file holds a gRPC operation, as the importer created it.
        var operation = (IOperationWithDetail<GrpcOperationDetail, GrpcRequest>)await operations.LoadOperationWithDetails(path);
        operation.Details.Endpoint = endpoint;
        // The existing requests are cleared before the new ones are added, so only the given
        // messages are sent, in the given order.
        operation.Requests.Clear();
        operation.Requests.AddRange(requests.Select(r => new GrpcRequest { JsonContent = r }));
        await operations.StoreOperation(operation);
    }

    /// <summary>
    /// Answers /hello with the X-Env header as JSON and /fail with status 500.
    /// </summary>
    private void StartRestServer()
    {
        // The port comes from Loopback.FreePort, and the listener binds the loopback address with
        // a trailing slash prefix, as HttpListener requires.
        _baseUrl = $"http://127.0.0.1:{Loopback.FreePort()}";
        _listener.Prefixes.Add(_baseUrl + "/");
        _listener.Start();
        // The loop is started and not awaited; it handles one request at a time until DisposeAsync
        // closes the listener.
        _ = Task.Run(async () =>
        {
            while (_listener.IsListening)
            {
                var context = await _listener.GetContextAsync();
                // The X-Env header is echoed back, so a request without it gets {"env":""}; /fail
                // gets the same body but status 500.
                var body = Encoding.UTF8.GetBytes($$"""{"env":"{{context.Request.Headers["X-Env"]}}"}""");
                context.Response.StatusCode = context.Request.Url!.AbsolutePath == "/fail" ? 500 : 200;
                context.Response.ContentType = "application/json";
                await context.Response.OutputStream.WriteAsync(body);
                context.Response.Close();
            }
        });
    }

    private sealed class TestCliApp(IConsole console, string root) : CliApp(console)
    {
        protected override void ConfigureServices(IServiceCollection services, string[] args)
        {
            // The TempPathProvider is registered after the base registrations, so it is the one
            // resolved. That points the CLI at the same data directories as the core test host.
            base.ConfigureServices(services, args);
            services.AddSingleton<IPathProvider>(new TempPathProvider(root));
        }
    }
}
