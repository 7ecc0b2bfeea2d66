/*
 * Tests of EnvironmentService in an opened project: adding environments, choosing the active one
 * by name, listing them, and handling the file events for a copied environment file.
 * NewEnvironment builds an environment with the given global content and empty user content. It is
 * internal so TemplatingTests can reuse it.
 */
using System.Text.Json;
using Belvara.Core.Environments;
using Belvara.Core.Exceptions;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using Environment = Belvara.Data.Models.Environment;

namespace Belvara.Tests.Core;

public class EnvironmentServiceTests
{
    [Fact]
    public async Task AddTwo_SetOneActive_ListsThemSortedAndUnknownNameThrows()
    {
        using var host = new CoreTestHost();
        await using var scope = await host.OpenNewProject();
        var service = scope.ServiceProvider.GetRequiredService<EnvironmentService>();

        await service.AddEnvironment(NewEnvironment("prod"));
        await service.AddEnvironment(NewEnvironment("dev"));
        // The first environment added becomes the active one.
        Assert.Equal("prod", service.GetActiveEnvironment()?.Name);

        // Lookup by name ignores case, so DEV selects dev.
        await service.SetActiveEnvironment("DEV");

        // Environments are listed by name, not in the order they were added.
        Assert.Equal(["dev", "prod"], service.GetEnvironments().Select(x => x.Name));
        Assert.Equal("dev", service.GetActiveEnvironment()?.Name);
        // Each environment is written as its name plus .krenv in the project directory, which is
        // Root/project for the project created as project/demo.
        Assert.True(File.Exists(Path.Join(host.Root, "project", "dev.krenv")));
        // An unknown name throws instead of leaving the active environment as it was.
        await Assert.ThrowsAsync<EnvironmentNotFoundException>(() => service.SetActiveEnvironment("staging"));
    }

    [Fact]
    public async Task CopiedEnvironmentFile_KeepingItsId_IsNotAddedTwice()
    {
        using var host = new CoreTestHost();
        await using var scope = await host.OpenNewProject();
        var service = scope.ServiceProvider.GetRequiredService<EnvironmentService>();
        var dev = await service.AddEnvironment(NewEnvironment("dev"));
        var copy = Path.Join(host.Root, "project", "dev copy.krenv");
        File.Copy(Path.Join(host.Root, "project", "dev.krenv"), copy);

        // A copied file is reported as created and then as changed.
        await service.FileCreated(copy);
        // The copy carries dev's id, so after both events the environment under that id must still
        // be the original named dev rather than the copy.
        await service.FileChanged(copy);

        Assert.Equal("dev", service.GetEnvironment(dev.Id).Name);
    }

    internal static Environment NewEnvironment(string name, string globalContent = "{}") => new()
    {
        Name = name,
        GlobalContent = JsonDocument.Parse(globalContent).RootElement,
        UserContent = JsonDocument.Parse("{}").RootElement,
    };
}
