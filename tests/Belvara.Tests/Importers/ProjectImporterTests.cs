/*
 * Tests the project importers for Postman collections, Postman environments and Insomnia v4
 * exports end to end. Each test writes a JSON constant to a file and runs ProjectImporter.Import
 * by importer name. It then reads the result back through the auth, directory-settings, operation
 * and environment services, resolved from a scope on a freshly opened project. xUnit builds a new
 * instance for each test, so every test gets its own host and project.
 */
using System.Text.Json;
using Belvara.Common.Exceptions;
using Belvara.Core.Auth;
using Belvara.Core.DirectorySettings;
using Belvara.Core.Environments;
using Belvara.Core.Operations;
using Belvara.Data.Api.Models;
using Belvara.Grpc.Core;
using Belvara.Grpc.Data.Models;
using Belvara.Importer;
using Belvara.Rest.Core;
using Belvara.Rest.Data.Models;
using Belvara.Rest.Data.Models.RequestContent;
using Belvara.Tests.Core;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Belvara.Tests.Importers;

/// <summary>
/// xUnit calls InitializeAsync before each test and DisposeAsync after it.
/// </summary>
public sealed class ProjectImporterTests : IAsyncLifetime
{
    /// <summary>
    /// The two requests in "users" share identical basic credentials, "form" has bearer auth and
    /// "upload" has none. The tests expect the shared credentials to become a single auth config
    /// set on the folder, and the disabled X-B header to be kept as ignored.
    /// </summary>
    private const string PostmanCollection = """
        {"info":{"name":"demo","schema":"https://schema.getpostman.com/json/collection/v2.1.0/collection.json"},
         "item":[
          {"name":"users","item":[
            {"name":"list","request":{"method":"GET",
              "auth":{"type":"basic","basic":[{"key":"username","value":"u"},{"key":"password","value":"p"}]},
              "header":[{"key":"X-A","value":"1"},{"key":"X-B","value":"2","disabled":true}],
              "url":{"raw":"https://api.test/users?page=2","protocol":"https","host":["api","test"],"path":["users"],
                "query":[{"key":"page","value":"2"}]}},
             "event":[{"listen":"test","script":{"exec":["pm.test()"]}}],
             "response":[{"name":"ok","code":200,"header":[{"key":"Content-Type","value":"application/json"}],"responseTime":null,"body":"{}"}]},
            {"name":"create","request":{"method":"POST",
              "auth":{"type":"basic","basic":[{"key":"username","value":"u"},{"key":"password","value":"p"}]},
              "body":{"mode":"raw","raw":"{\"a\":1}","options":{"raw":{"language":"json"}}},"url":"https://api.test/users"}}]},
          {"name":"form","request":{"method":"POST","auth":{"type":"bearer","bearer":[{"key":"token","value":"tok"}]},
            "body":{"mode":"urlencoded","urlencoded":[{"key":"a","value":"1"}]},"url":"https://api.test/form"}},
          {"name":"upload","request":{"method":"POST","body":{"mode":"formdata","formdata":[
            {"key":"t","value":"x","type":"text"},{"key":"f","type":"file","src":"data/a.txt"}]},"url":"https://api.test/upload"}}]}
        """;

    /// <summary>
    /// One default variable and one secret variable; the test expects the secret to land only in
    /// user content.
    /// </summary>
    private const string PostmanEnvironment = """
        {"id":"e1","name":"Dev env","_postman_variable_scope":"environment","values":[
          {"key":"host","value":"h","type":"default","enabled":true},{"key":"pw","value":"s3cret","type":"secret","enabled":true}]}
        """;

    /// <summary>
    /// The workspace, cookie jar and folder produce no operations. "Base" is the parent of Dev and
    /// Prod and is not imported on its own; its data is merged under each child's data.
    /// </summary>
    private const string InsomniaExport = """
        {"_type":"export","__export_format":4,"resources":[
          {"_id":"wrk","_type":"workspace","parentId":null,"name":"ws"},
          {"_id":"jar","_type":"cookie_jar","parentId":"wrk","name":"jar"},
          {"_id":"fld","_type":"request_group","parentId":"wrk","name":"group"},
          {"_id":"req","_type":"request","parentId":"fld","name":"get user","method":"GET","url":"https://api.test/users/:id",
           "pathParameters":[{"name":"id","value":"7"}],"headers":[{"name":"X-A","value":"1"}],
           "body":{"mimeType":"application/json","text":"{}"},"authentication":{"type":"bearer","token":"tok","prefix":""}},
          {"_id":"greq","_type":"grpc_request","parentId":"wrk","name":"say","url":"localhost:5000",
           "protoMethodName":"/pkg.Greeter/Say","body":{"text":"{\"n\":1}"},"metadata":[{"name":"k","value":"v"}]},
          {"_id":"env","_type":"environment","parentId":"wrk","name":"Base","data":{"a":1,"b":1}},
          {"_id":"env_dev","_type":"environment","parentId":"env","name":"Dev","data":{"b":2},"color":"#ff0000"},
          {"_id":"env_prod","_type":"environment","parentId":"env","name":"Prod","data":{"b":3}}]}
        """;

    /// <summary>
    /// Both REST and gRPC cores are registered because the Insomnia export creates operations of
    /// both kinds.
    /// </summary>
    private readonly CoreTestHost _host = new(configure: s => s.AddBelvaraProjectImporters().AddBelvaraRestCore().AddBelvaraGrpcCore());
    private AsyncServiceScope _scope;

    /// <summary>
    /// Operations and folder settings are looked up under this directory by their relative names.
    /// </summary>
    private string ProjectDir => Path.Join(_host.Root, "project");

    /// <summary>
    /// The scope lives for the whole test, and Get resolves every service from it.
    /// </summary>
    public async Task InitializeAsync() => _scope = await _host.OpenNewProject();

    public async Task DisposeAsync()
    {
        // The scope goes first because its services come from the host.
        await _scope.DisposeAsync();
        _host.Dispose();
    }

    [Fact]
    public async Task PostmanCollection_CreatesFoldersOperationsAndSharedAuths()
    {
        // The four operations are list, create, form and upload, and the two auth configs are the
        // shared basic one plus the bearer one; folders are not counted.
        Assert.Equal("Imported 4 operations, 0 environments and 2 auth configs.", await Import("postman_collection_importer", PostmanCollection));

        var auths = Get<AuthService>().GetAuths();
        var basic = Assert.Single(auths, a => a.ProviderName == "basic");
        // A bearer token becomes a "static" provider whose value includes the "Bearer " prefix.
        var bearer = Assert.Single(auths, a => a.ProviderName == "static");
        Assert.Equal("u", basic.Options.GetProperty("username").GetString());
        Assert.Equal("Bearer tok", bearer.Options.GetProperty("value").GetString());
        // The shared basic auth is attached to the "users" folder's settings, which is why list's
        // own AuthId is null below.
        Assert.Equal(basic.Id, (await Get<DirectorySettingsService>().GetSettings(Path.Join(ProjectDir, "users"))).AuthId);

        var list = await Load<RestOperationDetail, RestRequest>("users/list");
        Assert.Null(list.AuthId);
        // The endpoint keeps only the scheme and host; the path and query move to their own
        // fields.
        Assert.Equal(("GET", "https://api.test"), (list.Details.Method, list.Details.Endpoint));
        // The disabled header is kept with Ignored set rather than dropped, and header order is
        // preserved.
        Assert.Equal([("X-A", "1", false), ("X-B", "2", true)], list.Details.Headers!.Select(h => (h.Key, h.Value, h.Ignored)));
        Assert.Equal(("page", "2"), (list.Details.QueryParams![0].Key, list.Details.QueryParams[0].Value));
        // The Postman test script is carried over commented out, prefixed with "// ".
        Assert.Equal("// pm.test()", list.Script!.Content.Trim());

        var create = (await Load<RestOperationDetail, RestRequest>("users/create")).Requests[0];
        // A raw body marked with language json maps to the Json content type, and its text is
        // unchanged.
        Assert.Equal((RestRequestContentType.Json, "{\"a\":1}"), (create.ContentType, create.Content as string));

        var form = await Load<RestOperationDetail, RestRequest>("form");
        // A top-level request keeps its own auth directly on the operation instead of on a folder.
        Assert.Equal(bearer.Id, form.AuthId);
        var urlEncoded = Assert.IsType<UrlEncodedFormRequestContent>(form.Requests[0].Content);
        Assert.Equal(("a", "1"), (urlEncoded.Entries[0].Key, urlEncoded.Entries[0].Value));

        var multipart = Assert.IsType<MultipartRequestContent>((await Load<RestOperationDetail, RestRequest>("upload")).Requests[0].Content);
        // A file entry keeps its source path exactly as given in the collection.
        Assert.Equal(
            [("t", MultipartRequestContentType.Raw, "x"), ("f", MultipartRequestContentType.File, "data/a.txt")],
            multipart.Entries.Select(e => (e.Name, e.Type, e.TextContent?.Content ?? e.FileContent?.Path)));
    }

    [Fact]
    public async Task PostmanEnvironment_SecretGoesToUserContent_SecondImportGetsUniqueName()
    {
        // The same environment is imported twice; the two distinct names prove the second import
        // was renamed.
        await Import("postman_environment_importer", PostmanEnvironment);
        await Import("postman_environment_importer", PostmanEnvironment);

        var environments = Get<EnvironmentService>().GetEnvironments();
        Assert.Equal(2, environments.Select(e => e.Name).Distinct().Count());
        // The first import keeps the original name.
        var env = environments.Single(e => e.Name == "Dev env");
        // Only the non-secret variable remains in global content.
        Assert.Equal(["host"], env.GlobalContent.EnumerateObject().Select(p => p.Name));
        Assert.Equal("s3cret", Assert.Single(env.UserContent.EnumerateObject()).Value.GetString());
        // Global content is written to this file inside the project, so the secret value must not
        // appear in it.
        Assert.DoesNotContain("s3cret", await File.ReadAllTextAsync(Path.Join(ProjectDir, "Dev env.krenv")));
    }

    [Fact]
    public async Task InsomniaExport_CreatesGroupRestAndGrpcOperationsAndMergedEnvironments()
    {
        // Two operations (one REST and one gRPC), two environments (Dev and Prod) and one auth
        // config.
        Assert.Equal("Imported 2 operations, 2 environments and 1 auth configs.", await Import("insomnia_importer", InsomniaExport));

        var auth = Assert.Single(Get<AuthService>().GetAuths());
        Assert.Equal("Bearer tok", auth.Options.GetProperty("value").GetString());
        // As with Postman, the request's bearer auth ends up on its enclosing folder.
        Assert.Equal(auth.Id, (await Get<DirectorySettingsService>().GetSettings(Path.Join(ProjectDir, "group"))).AuthId);

        var rest = await Load<RestOperationDetail, RestRequest>("group/get user");
        // Insomnia's ":id" path syntax becomes "{id}", and the endpoint is split from the path.
        Assert.Equal(("https://api.test", "users/{id}"), (rest.Details.Endpoint, rest.Details.Path));
        Assert.Equal(("id", "7"), (rest.Details.PathParams![0].Key, rest.Details.PathParams[0].Value));
        Assert.Equal(RestRequestContentType.Json, rest.Requests[0].ContentType);

        var grpc = await Load<GrpcOperationDetail, GrpcRequest>("say");
        Assert.Equal(("pkg.Greeter.Say", "http://localhost:5000"), (grpc.Details.MethodFqn, grpc.Details.Endpoint));
        Assert.Equal(("k", "v"), (grpc.Details.Metadata![0].Key, grpc.Details.Metadata[0].Value));
        Assert.Equal("{\"n\":1}", grpc.Requests[0].JsonContent);

        var environments = Get<EnvironmentService>().GetEnvironments().ToDictionary(e => e.Name);
        Assert.Equal(["Dev", "Prod"], environments.Keys.Order());
        // Dev keeps its color, and its own b (2) overrides Base's b (1).
        Assert.Equal(("#ff0000", 2), (environments["Dev"].Color, environments["Dev"].GlobalContent.GetProperty("b").GetInt32()));
        // Prod inherits a (1) from Base and keeps its own b (3).
        Assert.Equal((1, 3), (environments["Prod"].GlobalContent.GetProperty("a").GetInt32(), environments["Prod"].GlobalContent.GetProperty("b").GetInt32()));
    }

    [Fact]
    public async Task InsomniaExport_GrpcSchemeUrl_BecomesAnHttpEndpoint()
    {
        // Only the gRPC request's url literal matches this text, so only that URL gains the grpc
        // scheme.
        await Import("insomnia_importer", InsomniaExport.Replace("\"url\":\"localhost:5000\"", "\"url\":\"grpc://localhost:5000\""));

        Assert.Equal("http://localhost:5000", (await Load<GrpcOperationDetail, GrpcRequest>("say")).Details.Endpoint);
    }

    [Fact]
    public async Task InsomniaExport_OtherVersion_GivesItsErrorMessage()
    {
        // ThrowsAnyAsync also accepts subclasses. The outer error carries the generic parse
        // message, and the version-specific message sits on its inner exception.
        var ex = await Assert.ThrowsAnyAsync<BelvaraException>(() => Import("insomnia_importer", """{"__export_format":3,"resources":[]}"""));

        Assert.Equal("Something went wrong while parsing the file. Please try again", ex.LocalizedMessage);
        Assert.Equal("Unsupported import file version. Export the data as Insomnia v4 JSON.", Assert.IsAssignableFrom<BelvaraException>(ex.InnerException).LocalizedMessage);
    }

    private async Task<string> Import(string importerName, string json)
    {
        // The file sits under the host root, outside the project, and is named after the importer,
        // so repeated imports in one test overwrite it.
        var file = Path.Join(_host.Root, importerName + ".json");
        await File.WriteAllTextAsync(file, json);
        // Returns the importer's summary text, which the tests compare exactly.
        return await Get<ProjectImporter>().Import(importerName, file);
    }

    /// <summary>
    /// The name is relative to the project and has no ".krop" extension; the cast throws if the
    /// stored operation has other detail types.
    /// </summary>
    private async Task<IOperationWithDetail<TDetail, TRequest>> Load<TDetail, TRequest>(string name)
        where TDetail : class, new() where TRequest : class, new()
        => (IOperationWithDetail<TDetail, TRequest>)await Get<OperationService>().LoadOperationWithDetails(Path.Join(ProjectDir, name + ".krop"));

    /// <summary>
    /// GetRequiredService throws if the type is not registered on the host.
    /// </summary>
    private T Get<T>() where T : notnull => _scope.ServiceProvider.GetRequiredService<T>();
}
