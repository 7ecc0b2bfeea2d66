/*
 * Tests the data layer on its own, without the core. The service provider is built with
 * AddBelvaraData, temporary paths, a detail type provider and a storage hook for the "test"
 * invoker, so operations have concrete detail and request types. The constructor initializes the
 * database, and xUnit creates a new instance per test, so each test gets its own folder and
 * database. The InScope overloads run each step in a new DI scope, so data written in one scope is
 * read back in another. Dispose clears the SQLite pools before deleting the folder, so pooled
 * connections release the database file first.
 */
using System.Text.Json;
using Belvara.Data;
using Belvara.Data.Api;
using Belvara.Data.Api.FileSystem;
using Belvara.Data.Api.Models;
using Belvara.Data.Api.StorageHooks;
using Belvara.Data.Exceptions;
using Belvara.Data.Models;
using Belvara.Data.Utils;
using Belvara.Tests.Core;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using Environment = Belvara.Data.Models.Environment;

namespace Belvara.Tests.Data;

public sealed class DataStorageTests : IDisposable
{
    /// <summary>
    /// A new temporary folder is created for each test instance, so tests share no files.
    /// </summary>
    private readonly string _root = Directory.CreateTempSubdirectory("belvara-data-").FullName;
    private readonly ServiceProvider _services;
    private readonly Project _project;

    public DataStorageTests()
    {
        // File watchers are off, so no change handling runs while the tests write files.
        var config = new BelvaraConfig { DisableFileWatchers = true };
        _services = new ServiceCollection()
            .AddLogging()
            .AddSingleton(config)
            .AddSingleton(TimeProvider.System)
            .AddBelvaraData<ThrowingExceptionHandler>(config)
            .AddSingleton<IPathProvider>(new TempPathProvider(_root))
            .AddSingleton<IOperationDetailTypeProvider, TestDetailTypeProvider>()
            .AddOperationStorageHook<TestHook, TestDetails, TestRequest>()
            .BuildServiceProvider();
        // Only the path is set, and nothing is created on disk; the project directory is demo
        // under the root.
        _project = new Project(Path.Join(_root, "demo", "demo.krproj"));
        InScope(sp => sp.GetRequiredService<DbInitializer>().Initialize());
    }

    [Fact]
    public async Task FreshDatabase_StoragesRoundTripTheirRows()
    {
        var env = new Environment { Name = "dev", GlobalContent = Json("{}"), UserContent = Json("""{"token":"t1"}""") };
        var operation = NewOperation("get");
        // On a fresh database SetVersion reports FirstLaunchAfterInstallation. The first item of
        // the tuple is the app info and is ignored here.
        var (_, firstLaunch) = InScope(sp => sp.GetRequiredService<AppInfoStorage>().SetVersion("1.0.0", AppReleaseChannel.Beta));
        await InScope(async sp =>
        {
            await sp.GetRequiredService<RecentProjectsStorage>().AddMostRecentProject(_project);
            await sp.GetRequiredService<EnvironmentStorage>().StoreEnvironment(env, null!, _project);
            _project.Environments.Add(env);
            await sp.GetRequiredService<ActiveEnvironmentStorage>().StoreActiveEnvironmentId(env.Id, _project);
            sp.GetRequiredService<UserVariableStorage>().Store(_project.Id, new Dictionary<string, JsonElement> { ["count"] = Json("3") });
            await sp.GetRequiredService<AppInfoStorage>().Update(a => a.Theme = AppTheme.Dark);
            await sp.GetRequiredService<HistoryStorage>().CreateEntry(_project, operation, HistoryEntryState.Completed,
                [new TraceMessage { EventName = "sent" }]);
        });

        // The checks run in a new scope, so every value comes back through storage rather than
        // from the writing scope.
        await InScope(async sp =>
        {
            Assert.Equal(AppLaunchInfo.FirstLaunchAfterInstallation, firstLaunch);
            Assert.Equal("demo", Assert.Single(await sp.GetRequiredService<RecentProjectsStorage>().GetRecentProjects()).Name);

            // A new Project with the same id and path stands for the project after a restart.
            var loaded = new Project(_project.Path) { Id = _project.Id };
            loaded.Environments = await sp.GetRequiredService<EnvironmentStorage>().LoadEnvironments(loaded);
            Assert.Equal("t1", Assert.Single(loaded.Environments).UserContent.GetProperty("token").GetString());
            await sp.GetRequiredService<ActiveEnvironmentStorage>().LoadActiveEnvironment(loaded);
            // LoadActiveEnvironment sets ActiveEnvironment on the project it is given from the
            // stored id.
            Assert.Equal(env.Id, loaded.ActiveEnvironment?.Id);

            // User variables are keyed by project id, and the stored JSON number comes back as 3.
            Assert.Equal(3, (await sp.GetRequiredService<UserVariableStorage>().GetAll(_project.Id))["count"].GetInt32());

            var appInfo = sp.GetRequiredService<AppInfoStorage>().TryGet();
            // The later theme update kept the version and channel written by SetVersion.
            Assert.Equal(("1.0.0", AppTheme.Dark, AppReleaseChannel.Beta), (appInfo!.InstalledVersion, appInfo.Theme, appInfo.ReleaseChannel));

            // The latest entry is found by project, operation path and invoker name. Its details
            // come back as TestDetails through the type provider.
            var history = await sp.GetRequiredService<HistoryStorage>().GetLatest(_project, operation.Path, TestHook.Name);
            Assert.Equal("https://example.test/get", ((TestDetails)history!.Operation.Details!).Url);
            // The trace message is stored as JSON with camel-cased names, so EventName reads back
            // as eventName.
            Assert.Equal("sent", Assert.Single(history.ResponseMessages).GetProperty("eventName").GetString());
        });
    }

    [Theory]
    [InlineData("1.0.0", AppLaunchInfo.NoUpdate)]
    [InlineData("1.1.0", AppLaunchInfo.FirstLaunchAfterUpdate)]
    public void SetVersion_TellsUpdatesFromPlainLaunches(string version, AppLaunchInfo expected)
    {
        // The first call records 1.0.0 as the installed version.
        InScope(sp => sp.GetRequiredService<AppInfoStorage>().SetVersion("1.0.0", AppReleaseChannel.Stable));

        // The same version gives NoUpdate and a different one gives FirstLaunchAfterUpdate; either
        // way the new version becomes the installed one.
        var (info, launch) = InScope(sp => sp.GetRequiredService<AppInfoStorage>().SetVersion(version, AppReleaseChannel.Stable));

        Assert.Equal((version, expected), (info.InstalledVersion, launch));
    }

    [Fact]
    public async Task ProjectFiles_AreWrittenInTheirLayoutAndReadBack()
    {
        var dir = Path.GetDirectoryName(_project.Path)!;
        var auth = new AuthConfig("basic-auth", "basic") { Options = Json("""{"username":"u"}""") };
        var env = new Environment { Name = "staging", Color = "red", GlobalContent = Json("""{"host":"h"}"""), UserContent = Json("""{"secret":"s"}""") };
        var operation = NewOperation("users/get");

        await InScope(async sp =>
        {
            // The name is given without extension, and the file lands as demo.krproj in dir.
            var created = await sp.GetRequiredService<ProjectStorage>().CreateProject(Path.Join(dir, "demo"));
            // The id is set to _project's so that the environment and operation stored under
            // _project belong to the project loaded from disk.
            created.Id = _project.Id;
            created.AuthConfigs.Add(auth);
            await sp.GetRequiredService<ProjectStorage>().StoreProject(created);
            await sp.GetRequiredService<EnvironmentStorage>().StoreEnvironment(env, null!, _project);
            await sp.GetRequiredService<OperationStorage>().CreateOperation(_project, operation);
            operation.Script = new OperationScript { Content = "console.log(1);" };
            // Storing details with a script writes it as a .js file beside the .krop.
            await sp.GetRequiredService<OperationStorage>().StoreOperationDetail(_project, operation);
        });

        // The folder holds exactly these four files, and no database, whose files live in the
        // config and data folders under the root. Order() sorts the relative paths to match the
        // expected sequence.
        Assert.Equal(new[] { "demo.krproj", "staging.krenv", Path.Join("users", "get.js"), Path.Join("users", "get.krop") },
            Directory.GetFiles(dir, "*", SearchOption.AllDirectories).Select(f => Path.GetRelativePath(dir, f)).Order());
        // User content stays out of the .krenv file, which holds only global content.
        Assert.DoesNotContain("secret", File.ReadAllText(Path.Join(dir, "staging.krenv")));

        await InScope(async sp =>
        {
            var projectStorage = sp.GetRequiredService<ProjectStorage>();
            // ProjectExists and LoadProject take the directory, not the .krproj path.
            Assert.True(projectStorage.ProjectExists(dir));
            var project = await projectStorage.LoadProject(dir);
            var loadedAuth = Assert.Single(project.AuthConfigs);
            Assert.Equal((_project.Id, "demo", auth.Id, "u"), (project.Id, project.Name, loadedAuth.Id, loadedAuth.Options.GetProperty("username").GetString()));

            var loadedEnv = await sp.GetRequiredService<EnvironmentStorage>().LoadEnvironment(project, Path.Join(dir, "staging.krenv"));
            // MergedContent combines the global host from the file with the user secret kept
            // outside it.
            Assert.Equal(("staging", "red", "h", "s"), (loadedEnv.Name, loadedEnv.Color,
                loadedEnv.MergedContent.GetProperty("host").GetString(), loadedEnv.MergedContent.GetProperty("secret").GetString()));

            // The operation is addressed by its path without extension. The result is cast to the
            // generic type that TestDetailTypeProvider returns.
            var loadedOp = (OperationWithDetail<TestDetails, TestRequest>)await sp.GetRequiredService<OperationStorage>()
                .LoadOperationDetail(project, Path.Join(dir, "users", "get"));
            Assert.Equal(("get", Path.Join("users", "get.krop"), "https://example.test/get", "console.log(1);"),
                (loadedOp.Name, loadedOp.ProjectRelativePath, loadedOp.Details.Url, loadedOp.Script.Content));
            Assert.Equal("a", Assert.Single(loadedOp.Requests).Body);
        });
    }

    public void Dispose()
    {
        _services.Dispose();
        // Pooled connections must release the database file before the folder can be deleted.
        SqliteConnection.ClearAllPools();
        Directory.Delete(_root, recursive: true);
    }

    /// <summary>
    /// For "users/get" the path is dir/users/get.krop and Name is get.
    /// </summary>
    private OperationWithDetail<TestDetails, TestRequest> NewOperation(string relPath) => new()
    {
        Path = Path.Join(Path.GetDirectoryName(_project.Path), relPath + ".krop"),
        Name = Path.GetFileName(relPath),
        ProjectRelativePath = relPath + ".krop",
        InvokerName = TestHook.Name,
        Details = new TestDetails { Url = "https://example.test/get" },
        Requests = [new TestRequest { Body = "a" }],
    };

    private async Task InScope(Func<IServiceProvider, Task> action)
    {
        // The scope is disposed only after the awaited action has completed.
        using var scope = _services.CreateScope();
        await action(scope.ServiceProvider);
    }

    private T InScope<T>(Func<IServiceProvider, T> action)
    {
        using var scope = _services.CreateScope();
        return action(scope.ServiceProvider);
    }

    /// <summary>
    /// Returning 0 makes the lambda bind to the value-returning overload, so this does not call
    /// itself.
    /// </summary>
    private void InScope(Action<IServiceProvider> action) => InScope(sp => { action(sp); return 0; });

    /// <summary>
    /// Clone gives an element that does not depend on the parsed document, so it stays readable
    /// after being stored and read back later.
    /// </summary>
    private static JsonElement Json(string json) => JsonDocument.Parse(json).RootElement.Clone();

    private sealed class ThrowingExceptionHandler : IExceptionHandler
    {
        public void HandleException(Exception? ex) => throw new InvalidOperationException("Unexpected background error", ex);
    }

    public sealed class TestDetails
    {
        public string Url { get; set; } = "";
    }

    public sealed class TestRequest
    {
        public string Body { get; set; } = "";
    }

    private sealed class TestDetailTypeProvider : IOperationDetailTypeProvider
    {
        /// <summary>
        /// The invoker name is ignored, and every operation gets the TestDetails and TestRequest
        /// types.
        /// </summary>
        public Type GetOperationWithDetailsType(string invokerName) => typeof(OperationWithDetail<TestDetails, TestRequest>);

        public (Type DetailType, Type RequestType) GetOperationTypes(string invokerName) => (typeof(TestDetails), typeof(TestRequest));
    }

    private sealed class TestHook : IOperationStorageHook<TestDetails, TestRequest>
    {
        /// <summary>
        /// This name links the hook, the InvokerName of the test operations and the history lookup.
        /// </summary>
        public const string Name = "test";

        public string InvokerName => Name;

        public Task OperationLoaded(IOperationWithDetail<TestDetails, TestRequest> operation) => Task.CompletedTask;

        public Task PrepareOperationForSave(IOperationWithDetail<TestDetails, TestRequest> operation) => Task.CompletedTask;

        public Task PrepareOperationForDeletion(IOperationWithDetail<TestDetails, TestRequest> operation) => Task.CompletedTask;

        public Task<bool> OperationMoved(IOperationWithDetail<TestDetails, TestRequest> oldOperation, IOperationWithDetail<TestDetails, TestRequest> newOperation) => Task.FromResult(false);

        public Task<bool> OperationDuplicated(IOperationWithDetail<TestDetails, TestRequest> sourceOperation, IOperationWithDetail<TestDetails, TestRequest> targetOperation) => Task.FromResult(false);
    }
}
