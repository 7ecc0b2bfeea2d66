using Belvara.Core;
using Belvara.Core.Models;
using Belvara.Core.Projects;
using Belvara.Data.Api.FileSystem;
using Belvara.Data.FileSystem;
using IdentityModel.OidcClient.Browser;
using Microsoft.Extensions.DependencyInjection;

namespace Belvara.Tests.Core;

/// <summary>
/// The core as the programs build it, with home, configuration and data directories in a
/// temporary folder that is deleted on dispose.
/// </summary>
public sealed class CoreTestHost : IDisposable
{
    public CoreTestHost(bool alwaysUseProPlan = false, Action<IServiceCollection>? configure = null)
    {
        Root = Directory.CreateTempSubdirectory("belvara-core-").FullName;
        var services = new ServiceCollection()
            .AddBelvaraCore(["--DisableBackgroundJobs=true", "--DisableTelemetry=true", "--DisableFileWatchers=true"], alwaysUseProPlan)
            .AddSingleton<IPathProvider>(new TempPathProvider(Root))
            .AddSingleton<IBrowser, NoBrowser>();
        configure?.Invoke(services);
        Services = services.BuildServiceProvider();
    }

    public string Root { get; }

    public ServiceProvider Services { get; }

    /// <summary>
    /// Starts the app in a scope the caller disposes.
    /// </summary>
    public async Task<AsyncServiceScope> StartApp()
    {
        var scope = Services.CreateAsyncScope();
        await scope.ServiceProvider.GetRequiredService<AppInitializer>().Initialize(AppKind.Cli);
        return scope;
    }

    /// <summary>
    /// Starts the app and opens a new project in a scope the caller disposes.
    /// </summary>
    public async Task<AsyncServiceScope> OpenNewProject()
    {
        var scope = await StartApp();
        var projects = scope.ServiceProvider.GetRequiredService<ProjectService>();
        await projects.LoadProject((await projects.CreateProject(Path.Join(Root, "project", "demo"))).Path);
        return scope;
    }

    public void Dispose()
    {
        Services.Dispose();
        Directory.Delete(Root, recursive: true);
    }

    private sealed class NoBrowser : IBrowser
    {
        public Task<BrowserResult> InvokeAsync(BrowserOptions options, CancellationToken cancellationToken = default)
            => Task.FromResult(new BrowserResult { ResultType = BrowserResultType.UnknownError });
    }
}

/// <summary>
/// Configuration, data and home directories below a test's temporary folder.
/// </summary>
internal sealed class TempPathProvider(string root) : PathProvider
{
    protected override string ApplicationData => Path.Join(root, "config");
    protected override string LocalApplicationData => Path.Join(root, "data");
    protected override string UserHome => root;
}
