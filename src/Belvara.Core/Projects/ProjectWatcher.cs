/*
 * Routes file-system events to the service that owns each file type and creates a new DI scope for
 * each event. Directory events go to OperationDirectoryService. File events are dispatched by
 * extension, and files with no matching extension are ignored. A move from one file type to
 * another, or into or out of a handled type, becomes a delete followed by a create.
 */
using Belvara.Core.DirectorySettings;
using Belvara.Core.Environments;
using Belvara.Core.Operations;
using Belvara.Data.Api.FileSystem;
using Microsoft.Extensions.DependencyInjection;

namespace Belvara.Core.Projects;

public class ProjectWatcher : IProjectFilesWatcher
{
    private readonly IServiceProvider _serviceProvider;

    public ProjectWatcher(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
    }

    public async Task FileCreated(string path, bool isDirectory)
    {
        // The scope is disposed when the awaited handler finishes, so scoped services live for
        // this one event only.
        using var scope = _serviceProvider.CreateScope();
        await RunListener(scope.ServiceProvider, path, isDirectory,
            fileWatcher => fileWatcher.FileCreated(path),
            dirWatcher => dirWatcher.DirectoryCreated(path));
    }

    public async Task FileChanged(string path)
    {
        using var scope = _serviceProvider.CreateScope();
        // A change event is never treated as a directory event, so the directory callback does
        // nothing.
        await RunListener(scope.ServiceProvider, path, false, fileWatcher => fileWatcher.FileChanged(path), _ => Task.CompletedTask);
    }

    public async Task FileMoved(string oldPath, string newPath, bool isDirectory)
    {
        using var scope = _serviceProvider.CreateScope();

        if (isDirectory)
        {
            await scope.ServiceProvider.GetRequiredService<OperationDirectoryService>().DirectoryMoved(oldPath, newPath);
            return;
        }

        var oldService = GetFileWatcher(scope.ServiceProvider, oldPath);
        var newService = GetFileWatcher(scope.ServiceProvider, newPath);

        if (oldService is null && newService is null)
        {
            return;
        }

        // The == compares service references. When both paths resolve to the same instance, for
        // example a.krop renamed to b.krop, that service gets one FileMoved call. Renaming a.krop
        // to a.krenv instead becomes FileDeleted on OperationService and FileCreated on
        // EnvironmentService.
        if (newService is not null && oldService == newService)
        {
            await newService.FileMoved(oldPath, newPath);
        }
        else
        {
            await (oldService?.FileDeleted(oldPath) ?? Task.CompletedTask);
            await (newService?.FileCreated(newPath) ?? Task.CompletedTask);
        }
    }

    public async Task FileDeleted(string path, bool isDirectory)
    {
        using var scope = _serviceProvider.CreateScope();
        await RunListener(scope.ServiceProvider, path, isDirectory, fileWatcher => fileWatcher.FileDeleted(path), dirW => dirW.DirectoryDeleted(path));
    }

    private Task RunListener(IServiceProvider sp, string path, bool isDirectory, Func<IFileWatcher, Task> fileFunc, Func<IDirectoryWatcher, Task> dirFunc)
    {
        if (isDirectory)
        {
            var dirService = sp.GetRequiredService<OperationDirectoryService>();
            return dirFunc(dirService);
        }

        var fileWatcher = GetFileWatcher(sp, path);
        if (fileWatcher is not null)
        {
            return fileFunc(fileWatcher);
        }

        return Task.CompletedTask;
    }

    private IFileWatcher? GetFileWatcher(IServiceProvider sp, string path)
    {
        // Extensions are matched case-sensitively, so ".KROP" yields null. Among .krpref files,
        // only one named exactly "directory.krpref" maps to DirectorySettingsService.
        return Path.GetExtension(path) switch
        {
            ".krenv" => sp.GetRequiredService<EnvironmentService>(),
            ".krproj" => sp.GetRequiredService<ProjectService>(),
            ".krop" => sp.GetRequiredService<OperationService>(),
            ".krpref" when "directory.krpref".Equals(Path.GetFileName(path), StringComparison.Ordinal) => sp.GetRequiredService<DirectorySettingsService>(),
            ".krcol" => sp.GetRequiredService<OperationCollectionService>(),
            _ => null
        };
    }
}
