/*
 * Loads, creates and stores project files, keeps the recent-projects list, and reacts to disk
 * changes of the active project file. LoadProject turns missing, inaccessible or empty files into
 * ProjectNotFoundException. It then loads environments, records the project as most recent and
 * makes it the scope's active project, in that order. As an IFileWatcher, the class acts only on
 * changes to and renames of the active project's own file, and it ignores creations and deletions.
 * Reloaded auth configs and import streams are copied onto the existing project object and
 * announced as external changes.
 */
using System.Diagnostics;
using Belvara.Core.Auth;
using Belvara.Core.Environments;
using Belvara.Core.Exceptions;
using Belvara.Core.Importer;
using Belvara.Data;
using Belvara.Data.Api;
using Belvara.Data.Api.Extensions;
using Belvara.Data.Api.FileSystem;
using Belvara.Data.Exceptions;
using Belvara.Data.Models;
using Belvara.Infra.Proc;
using LibGit2Sharp;
using System.IO.Abstractions;
using Belvara.Common.Extensions;
using Environment = System.Environment;

namespace Belvara.Core.Projects;

public class ProjectService : IFileWatcher
{
    private readonly ProjectStorage _storage;
    private readonly RecentProjectsStorage _recentProjectsStorage;
    private readonly ProjectAccessor _projectAccessor;
    private readonly EnvironmentService _environmentService;
    private readonly AuthEvents _authEvents;
    private readonly ImporterEvents _importerEvents;
    private readonly IProcessLauncher _processLauncher;

    private readonly IPathProvider _pathProvider;
    private readonly IFileService _fileService;
    private readonly IFileSystem _fileSystem;

    public ProjectService(
        ProjectStorage storage, RecentProjectsStorage recentProjectsStorage, ProjectAccessor projectAccessor, ImporterEvents importerEvents, AuthEvents authEvents, EnvironmentService environmentService, IProcessLauncher processLauncher, IPathProvider pathProvider, IFileService fileService, IFileSystem fileSystem)
    {
        _storage = storage;
        _recentProjectsStorage = recentProjectsStorage;
        _projectAccessor = projectAccessor;
        _importerEvents = importerEvents;
        _authEvents = authEvents;
        _environmentService = environmentService;
        _processLauncher = processLauncher;
        _pathProvider = pathProvider;
        _fileService = fileService;
        _fileSystem = fileSystem;
    }

    public Task FileCreated(string path)
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// Reloads the whole file but copies back only auth configs and import streams, so the same
    /// Project instance stays in use, and both change events are flagged as external.
    /// </summary>
    public async Task FileChanged(string path)
    {
        // ActiveProject throws InvalidOperationException when this scope has no active project.
        var project = _projectAccessor.ActiveProject;
        if (!project.EqualsPath(path)) return;

        var freshCopy = await _storage.LoadProject(path);

        project.AuthConfigs = freshCopy.AuthConfigs;
        project.ImportStreams = freshCopy.ImportStreams;

        _authEvents.OnAuthConfigsChanged(project.AuthConfigs, true);
        _importerEvents.OnImportStreamsChanged(project.ImportStreams, true);
    }

    public async Task FileMoved(string oldPath, string newPath)
    {
        var project = _projectAccessor.ActiveProject;
        if (!project.EqualsPath(oldPath))
        {
            return;
        }

        // A move counts only as a rename within the same directory; if the directories differ or
        // either path has none, the event is dropped and the project keeps its old path. For
        // example, /a/p.krproj to /a/q.krproj is followed, but /a/p.krproj to /b/p.krproj is not.
        if (_fileSystem.Path.GetDirectoryName(oldPath)?.Equals(_fileSystem.Path.GetDirectoryName(newPath), StringComparison.Ordinal) != true)
        {
            return;
        }

        project.SetPath(newPath);

        // The recent list gets the old path together with the new path and name read back from the
        // project after SetPath.
        await _recentProjectsStorage.ProjectRenamed(oldPath, project.Path, project.Name);

        _projectAccessor.OnActiveProjectModified(project, true);
    }

    public Task FileDeleted(string path)
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// Gets all recent projects.
    /// </summary>
    /// <returns>All recent projects.</returns>
    public Task<List<RecentProjectInfo>> GetRecentProjects()
    {
        return _recentProjectsStorage.GetRecentProjects();
    }

    /// <summary>
    /// Gets all recent projects except the currently active one.
    /// </summary>
    /// <returns>All recent projects except the currently active.</returns>
    public async Task<List<RecentProjectInfo>> GetRecentProjectsWithoutActiveProject()
    {
        var recentProjects = await GetRecentProjects();
        var activeProject = _projectAccessor.ActiveProject;

        // Paths are compared by exact string equality.
        return recentProjects.Where(p => p.Path != activeProject.Path).ToList();
    }

    public Task RemoveRecentProject(string path)
    {
        return _recentProjectsStorage.RemoveRecentProject(path);
    }

    public void OpenProjectInNewProcess(string path)
    {
        // Starts the current executable, taken from the first command-line argument, in the
        // current working directory with the project path as its single argument.
        var workingDir = _fileSystem.Directory.GetCurrentDirectory();
        var processInfo = new ProcessStartInfo
        {
            WorkingDirectory = workingDir,
            FileName = Environment.GetCommandLineArgs()[0],
            ArgumentList = { path },
        };

        _processLauncher.LaunchIndependent(processInfo);
    }

    /// <summary>
    /// Loads a project by its path and saves it as the active project in this scope.
    /// </summary>
    /// <param name="path">The path to load the project from.</param>
    /// <returns>Returns the loaded project.</returns>
    public async Task<Project> LoadProject(string path)
    {
        Project proj;

        // Each handled failure is wrapped with the absolute form of the path; any other exception
        // propagates unchanged.
        try
        {
            proj = await _storage.LoadProject(path);
        }
        catch (Exception ex) when (ex is DirectoryNotFoundException or FileNotFoundException)
        {
            throw new ProjectNotFoundException(Path.GetFullPath(path), ex);
        }
        catch (UnauthorizedAccessException ex)
        {
            throw new ProjectNotFoundException(Path.GetFullPath(path), ex);
        }
        catch (EmptyFileException ex)
        {
            throw new ProjectNotFoundException(Path.GetFullPath(path), ex);
        }

        // Environments are loaded before the project becomes active, so ActiveProjectSet listeners
        // and hooks see them. InitActiveProject throws if the scope already has a project, but
        // only after the recent list has been updated.
        await _environmentService.LoadEnvironments(proj);
        await _recentProjectsStorage.AddMostRecentProject(proj);
        await _projectAccessor.InitActiveProject(proj);

        return proj;
    }

    public bool ProjectExists(string path)
    {
        // Any exception from the storage check is reported as the project not existing.
        try
        {
            return _storage.ProjectExists(path);
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Creates a project at the given path. If path doesn't end with '.krproj', '.krproj' will be appended.
    /// </summary>
    /// <param name="path">The path where the project will be created at. Can have relative path segments in it.</param>
    public async Task<Project> CreateProject(string path)
    {
        // The path is made absolute before the suffix is added, so "proj" becomes the current
        // directory plus "/proj.krproj", while "x.krproj" is left as it is.
        path = Path.GetFullPath(path);
        path = path.EnsureEndsWith(".krproj", StringComparison.Ordinal);

        if (_fileService.Exists(path))
        {
            throw new FileAlreadyExistsException(path);
        }

        // The new project is added to the recent list and stored, but it is not made the active
        // project.
        var proj = await _storage.CreateProject(path);
        await _recentProjectsStorage.AddMostRecentProject(proj);
        await StoreProject(proj);

        return proj;
    }

    public Task StoreProject(Project proj)
    {
        return _storage.StoreProject(proj);
    }

    public async Task<Project> LoadExampleProject(string remoteRepositoryPath)
    {
        // The repository is cloned only when the clone directory is absent; an existing directory
        // is reused as it is, and the example project inside it is then loaded as the active
        // project.
        if (!_fileService.DirectoryExists(_pathProvider.CloneRepositoryDir))
        {
            Repository.Clone(remoteRepositoryPath, _pathProvider.CloneRepositoryDir);
        }

        return await LoadProject(_pathProvider.ExampleProjectDir);
    }
}
