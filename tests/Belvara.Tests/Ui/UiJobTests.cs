/*
 * Drives the UI app through UiApp, starting and stopping it and calling UI service methods by
 * "Service.method" name with anonymous-object or JSON arguments. Assertions read returned JSON,
 * pushed events, error text and the exit code. Most tests start with OpenProject, which starts the
 * app and creates and opens a project named demo under Root/demo. Call is used where the test
 * reads a result; Send is used where it reads fields such as errorTypeName or success off the
 * reply.
 */
using System.Net;
using Belvara.Common;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Belvara.Tests.Ui;

public sealed class UiJobTests : IDisposable
{
    private readonly UiApp _app = new();

    /// <summary>
    /// create is given ProjectDir/demo and open uses ProjectDir/demo.krproj, so the project file
    /// sits directly in ProjectDir.
    /// </summary>
    private string ProjectDir => Path.Join(_app.Root, "demo");

    public void Dispose() => _app.Dispose();

    /// <summary>
    /// Three sessions: one with no argument that creates and opens the project, one started on the
    /// project directory that exits 0, and one on .config, where no project exists, that exits with
    /// CouldNotFindProject.
    /// </summary>
    [Fact]
    public void Start_WithoutAndWithProject_NavigatesAndOpensProjects()
    {
        _app.Start();
        Assert.Equal("demo", (string?)_app.Call("ProjectUiService.create", Path.Join(ProjectDir, "demo"))!["name"]);
        Assert.True((bool)_app.Call("ProjectUiService.open", new { path = Path.Join(ProjectDir, "demo.krproj"), initial = true })!);
        Assert.Single(_app.Call("RecentProjectsUiService.getRecentProjects")!);
        _app.Stop();

        _app.Start(ProjectDir);
        Assert.Equal(0, _app.Stop());
        _app.Start(Path.Join(_app.Root, ".config"));
        Assert.Equal((int)ExitCodes.CouldNotFindProject, _app.Stop());
        Assert.Contains("Could not find workspace or projects", _app.Errors.ToString());
        // Across all three starts exactly these navigations occur, in this order, with the last
        // one carrying the URL-escaped project directory.
        Assert.Equal(["/launch", "/main/initial", "/project-opener/" + Uri.EscapeDataString(ProjectDir)],
            _app.Events.Where(e => e["navigate"] is not null).Select(e => (string)e["navigate"]!));
    }

    [Fact]
    public void Operations_CreateEditDuplicateMoveDelete_CollectionsNeedPaidPlan()
    {
        OpenProject();
        var op = Path.Join(ProjectDir, "ping.krop");
        _app.Call("OperationUiService.createOperation", new { invokerName = "rest", path = "ping" });
        var loaded = (JObject)_app.Call("OperationUiService.loadOperationWithDetails", op)!;
        // A loopback address on port 1 is used as a recognizable endpoint, checked after duplicate
        // and move.
        loaded["details"]!["endpoint"] = "http://127.0.0.1:1";
        _app.Call("OperationUiService.updateOperation", loaded);
        _app.Call("OperationUiService.createOperationDirectory", Path.Join(ProjectDir, "dir"));
        _app.Call("OperationUiService.createOperationDirectory", Path.Join(ProjectDir, "dir", "sub"));
        _app.Call("OperationUiService.duplicateOperationDirectories", new[] { new { sourcePath = Path.Join(ProjectDir, "dir"), targetPath = Path.Join(ProjectDir, "dir2") } });
        // Waits for the event about dir2 whose external flag is false; its directories list must
        // already contain the copied sub directory.
        var duplicated = _app.WaitForEvent(e => (string?)e["value"]?["data"]?["path"] == Path.Join(ProjectDir, "dir2") && (bool?)e["value"]!["external"] == false);
        Assert.Equal(Path.Join("dir2", "sub"), (string?)duplicated["value"]!["data"]!["directories"]![0]!["projectRelativePath"]);
        _app.Call("OperationUiService.duplicateOperations", new[] { new { sourcePath = op, targetPath = Path.Join(ProjectDir, "copy.krop") } });
        _app.Call("OperationUiService.moveOperations", new[] { new { oldPath = Path.Join(ProjectDir, "copy.krop"), newPath = Path.Join(ProjectDir, "dir", "copy.krop") } });
        // The endpoint edited on the original must survive both the duplicate and the move.
        Assert.Equal("http://127.0.0.1:1", (string?)_app.Call("OperationUiService.loadOperationWithDetails", Path.Join(ProjectDir, "dir", "copy.krop"))!["details"]!["endpoint"]);
        _app.Call("OperationUiService.deleteOperations", new[] { op });
        Assert.False((bool)_app.Call("OperationUiService.operationExists", op)!);

        // Collections need a paid plan; without an account the plan is Free.
        Assert.Equal("PaidPlanRequiredException", (string?)_app.Send("OperationCollectionUiService.create", Path.Join(ProjectDir, "c.krcol"))["errorTypeName"]);
        // Creating the operation at the start pushed an OperationCreated event to the client.
        Assert.Contains(_app.Events, e => (string?)e["event"] == "IOperationClientService.OperationCreated");
    }

    [Fact]
    public void Settings_EnvironmentsAuthConfigsAndDirectorySettings()
    {
        OpenProject();
        var env = _app.Call("EnvironmentUiService.createEnvironment", new { name = "dev", color = "#fff", globalContent = """{"host":"h"}""", userContent = """{"token":"t"}""" })!;
        _app.Call("EnvironmentUiService.setActiveEnvironment", env["id"]);
        // The merged content of the active environment includes the token that exists only in the
        // user content.
        Assert.Contains("\"token\"", (string?)_app.Call("EnvironmentUiService.getActiveEnvironment")!["mergedContent"]);

        var auth = _app.Call("AuthUiService.createAuth", new { name = "b", providerName = "basic", options = new { username = "u", password = "p" } })!;
        Assert.Equal("basic", (string?)_app.Call("AuthUiService.getState", auth["id"])!["providerName"]);

        _app.Call("DirectorySettingsUiService.save", new { path = ProjectDir, directorySettings = new { authId = auth["id"] } });
        // Settings saved on the project directory apply to a file inside it; x.krop is never
        // created.
        Assert.Equal((string?)auth["id"], (string?)_app.Call("DirectorySettingsUiService.resolveSettings", Path.Join(ProjectDir, "x.krop"))!["authId"]);
    }

    [Fact]
    public void Importer_ProtoFile_CreatesTheServiceOperations()
    {
        OpenProject();
        Directory.CreateDirectory(Path.Join(ProjectDir, "protos"));
        File.WriteAllText(Path.Join(ProjectDir, "protos", "greet.proto"),
            "syntax = \"proto3\"; package greet; service Greeter { rpc SayHello (Req) returns (Req); } message Req { string name = 1; }");
        // File and import paths are given relative to the project directory.
        var stream = _app.Call("ImporterUiService.createImportStream", new
        {
            name = "greet", importerName = "ProtoFile", createMissingOperations = true, createMissingOperationsDirectory = "grpc",
            options = new { files = new[] { "protos/greet.proto" }, importPaths = new[] { "protos" } },
        })!;
        _app.Call("ImporterUiService.runImporter", new { id = stream["id"], allowCache = false });
        // The operation path is the createMissingOperationsDirectory value, then the package,
        // service and method: grpc/greet/Greeter/SayHello.krop.
        Assert.True((bool)_app.Call("OperationUiService.operationExists", Path.Join(ProjectDir, "grpc", "greet", "Greeter", "SayHello.krop"))!);
    }

    [Fact]
    public void Invoker_SendsToLoopbackServer_PushesMessagesAndWritesHistory()
    {
        using var server = new HttpListener();
        var port = Loopback.FreePort();
        server.Prefixes.Add($"http://127.0.0.1:{port}/");
        server.Start();
        // The background task answers a single request with the body pong and then closes the
        // response.
        _ = Task.Run(async () =>
        {
            var ctx = await server.GetContextAsync();
            await ctx.Response.OutputStream.WriteAsync("pong"u8.ToArray());
            ctx.Response.Close();
        });
        OpenProject();
        var op = Path.Join(ProjectDir, "ping.krop");
        // The curl text becomes a REST operation saved at op.
        _app.Call("TextImporterUiService.import", new { text = $"curl http://127.0.0.1:{port}/ping", importerName = "CurlRest", path = op });

        var id = _app.Call("InvokerUiService.createInvoker", op);
        _app.Call("InvokerUiService.start", id);
        _app.Call("InvokerUiService.sendRequest", new { invokerId = id, requestIndex = 0 });
        _app.Call("InvokerUiService.complete", id);

        // Response bodies are not inline; the message carries a location that loadRawResponse
        // reads back.
        var message = _app.WaitForEvent(e => (string?)e["event"] == "IInvokerClientService.OnMessage" && (string?)e["value"]!["body"]!["type"] == "RestResponseMessage");
        Assert.Equal("pong", (string?)_app.Call("RestOperationUiService.loadRawResponse", (string?)message["value"]!["body"]!["location"]));
        // The invocation is written to history, and the latest entry points at this operation.
        Assert.Equal(op, (string?)_app.Call("HistoryUiService.getLatest", new { invokerName = "rest", operationPath = op })!["operation"]!["path"]);
    }

    [Fact]
    public void Editor_SuggestionsAndScriptTypes()
    {
        OpenProject();
        _app.Call("OperationUiService.createOperation", new { invokerName = "rest", path = "ping" });
        Assert.Contains(_app.Call("SuggestionUiService.listSuggestions")!, s => (string?)s["fullName"] == "array.add");
        // Column 13 is just after the opening parenthesis: "{{ " is 3 characters and array.add is
        // 9 more, so the parenthesis is at index 12.
        Assert.StartsWith("add(", (string?)_app.Call("SuggestionUiService.getSignatureInfo", new { code = "{{ array.add(", position = new { line = 0, column = 13 } })!["signature"]);
        // Column 5 falls inside array, which spans indexes 3 to 7.
        Assert.Equal("array.add", (string?)_app.Call("SuggestionUiService.getCodeHoverInfos", new { code = "{{ array.add(1) }}", position = new { line = 0, column = 5 } })!["suggestion"]!["fullName"]);
        // One hint per argument, named list and value, in order.
        Assert.Equal(["list:", "value:"], _app.Call("SuggestionUiService.listInlayHints", new { code = "{{ array.add(1, 2) }}" })!.Select(h => (string?)h["text"]));
        Assert.Contains(_app.Call("ScriptingUiService.getApiTypeDeclarations", Path.Join(ProjectDir, "ping.krop"))!, d => (string?)d["name"] == "belvara");
    }

    [Fact]
    public void ProjectImport_PostmanCollection()
    {
        OpenProject();
        var file = Path.Join(_app.Root, "postman.json");
        File.WriteAllText(file, """
            {"info":{"name":"Demo","schema":"https://schema.getpostman.com/json/collection/v2.1.0/collection.json"},
             "item":[{"name":"Get user","request":{"method":"GET","url":{"raw":"http://127.0.0.1:1/users/1"}}}]}
            """);
        // The importer's result text reports the count, here the single request item.
        Assert.Contains("1 operations", (string?)_app.Call("ProjectImporterUiService.import", new { importerName = "postman_collection_importer", filePath = file }));
        // The item name Get user becomes the operation file name at the project root.
        Assert.True((bool)_app.Call("OperationUiService.operationExists", Path.Join(ProjectDir, "Get user.krop"))!);
    }

    [Fact]
    public void App_InfoThemeTourAccountAndXPath()
    {
        _app.Start();
        // With no account signed in, the plan reports as free.
        Assert.Equal("free", (string?)_app.Call("AppInfoUiService.getAppInfo")!["accountInfo"]!["subscriptionPlan"]);
        _app.Call("ThemeUiService.setTheme", "dark");
        Assert.Equal("dark", (string?)_app.Call("ThemeUiService.getTheme"));
        _app.Call("TourUiService.storeHasTakenTour");
        Assert.True((bool)_app.Call("AppInfoUiService.getAppInfo")!["hasTakenTour"]!);
        // The product key KEY is rejected, and the reply's success is false.
        Assert.False((bool)_app.Send("AccountUiService.activateProductKey", "KEY")["success"]!);
        // applyXPath returns the matched node's markup, not just its text.
        Assert.Equal("<b>1</b>", (string?)_app.Call("XmlUiService.applyXPath", new { xml = "<a><b>1</b></a>", xPath = "/a/b" }));
    }

    private void OpenProject()
    {
        _app.Start();
        _app.Call("ProjectUiService.create", Path.Join(ProjectDir, "demo"));
        _app.Call("ProjectUiService.open", new { path = Path.Join(ProjectDir, "demo.krproj"), initial = true });
    }
}
