/*
 * Holds the single active project for a service scope and announces it. InitActiveProject stores
 * the project once, starts file watching on it, raises ActiveProjectSet, then awaits each
 * registered IActiveProjectSetHook in turn. OnActiveProjectModified only raises
 * ActiveProjectModified. The project and environment accessors throw until initialization has run,
 * so callers can check IsActiveProjectSet or IsActiveEnvironmentSet first.
 */
using Belvara.Core.Api.Projects;
using Belvara.Data;
using Belvara.Data.Api;
using Belvara.Data.FileSystem.FileWatcher;
using Belvara.Data.Models;
using Microsoft.Extensions.DependencyInjection;
using Environment = Belvara.Data.Models.Environment;

namespace Belvara.Core.Projects;

public class ProjectAccessor : IProjectAccessor
{
    private readonly IProjectFileWatcherService _watcher;
    private readonly IServiceProvider _serviceProvider;
    private Project? _activeProject;

    public ProjectAccessor(
        IProjectFileWatcherService watcher,
        IServiceProvider serviceProvider)
    {
        _watcher = watcher;
        _serviceProvider = serviceProvider;
    }

    public event EventHandler<DataEventArgs<Project>>? ActiveProjectModified;
    public event EventHandler<DataEventArgs<Project>>? ActiveProjectSet;

    public Project ActiveProject => _activeProject ?? throw new InvalidOperationException("project is not set yet");
    /// <summary>
    /// The explicit interface implementation exposes the same project as IProject, with the same
    /// check for an unset project.
    /// </summary>
    Belvara.Data.Api.Models.IProject IProjectAccessor.ActiveProject => _activeProject ?? throw new InvalidOperationException("project is not set yet");

    /// <summary>
    /// The currently active environment defined in the active project.
    /// </summary>
    public Environment ActiveEnvironment => _activeProject?.ActiveEnvironment ?? throw new InvalidOperationException("active environment or project is not set");

    public bool IsActiveProjectSet => _activeProject is not null;
    public bool IsActiveEnvironmentSet => _activeProject?.ActiveEnvironment is not null;

    internal async Task InitActiveProject(Project proj)
    {
        // A second initialization in the same scope is rejected instead of replacing the project.
        if (_activeProject is not null)
        {
            throw new InvalidOperationException("project is already set for this scope");
        }

        _activeProject = proj;
        _watcher.Watch(proj);

        ActiveProjectSet?.Invoke(this, new DataEventArgs<Project>(proj, false));

        // Hooks are resolved at call time and awaited one after another, so a hook that throws
        // stops the later hooks after the event has already fired.
        var hooks = _serviceProvider.GetRequiredService<IEnumerable<IActiveProjectSetHook>>();
        foreach (var hook in hooks)
        {
            await hook.ActiveProjectSet(proj);
        }
    }

    internal void OnActiveProjectModified(Project project, bool external)
    {
        // The external flag is passed through unchanged; ProjectService passes true when the
        // change comes from its file-watcher callbacks.
        var eventArgs = new DataEventArgs<Project>(project, external);
        ActiveProjectModified?.Invoke(this, eventArgs);
    }
}
