/*
 * Tests of ProjectService: a project created from a path without extension loads as the active
 * project and heads the recent list, and loading a path that does not exist raises
 * ProjectNotFoundException.
 */
using Belvara.Core.Exceptions;
using Belvara.Core.Projects;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Belvara.Tests.Core;

public class ProjectServiceTests
{
    [Fact]
    public async Task CreatedProject_LoadsAsActiveAndIsRecent()
    {
        using var host = new CoreTestHost();
        await using var scope = await host.StartApp();
        var service = scope.ServiceProvider.GetRequiredService<ProjectService>();

        // The path has no extension; the assertion below shows that .krproj is appended to it.
        var created = await service.CreateProject(Path.Join(host.Root, "demo"));
        var loaded = await service.LoadProject(created.Path);

        Assert.Equal(Path.Join(host.Root, "demo.krproj"), created.Path);
        Assert.Equal(created.Id, loaded.Id);
        // The loaded project is the same instance that ProjectAccessor exposes as ActiveProject.
        Assert.Same(loaded, scope.ServiceProvider.GetRequiredService<ProjectAccessor>().ActiveProject);
        // The recent list puts the most recent project first.
        Assert.Equal(created.Path, (await service.GetRecentProjects())[0].Path);
    }

    [Fact]
    public async Task LoadingMissingPath_RaisesProjectNotFound()
    {
        using var host = new CoreTestHost();
        await using var scope = await host.StartApp();
        var service = scope.ServiceProvider.GetRequiredService<ProjectService>();

        var missing = Path.Join(host.Root, "missing", "nothing.krproj");
        await Assert.ThrowsAsync<ProjectNotFoundException>(() => service.LoadProject(missing));
    }
}
