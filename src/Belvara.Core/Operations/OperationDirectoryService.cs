/*
 * Creates, deletes, duplicates and moves operation directories in the active project, and reacts
 * through IDirectoryWatcher to the same changes seen on disk. A move, whether made here or on
 * disk, also repoints history entries and collection entries through
 * OperationCollectionService.MoveOperationDirectory. Both updates finish before the move event is
 * raised. Watcher callbacks raise events with external true; methods called by the app leave it
 * false.
 */
using Belvara.Core.Exceptions;
using Belvara.Core.Projects;
using Belvara.Data;
using Belvara.Data.Api.FileSystem;
using Belvara.Data.Api.Models;
using Belvara.Data.Api.Extensions;
using Belvara.Data.Models;

namespace Belvara.Core.Operations;

public class OperationDirectoryService : IDirectoryWatcher
{
    private readonly OperationEvents _events;
    private readonly ProjectAccessor _projectAccessor;
    private readonly OperationDirectoryStorage _storage;
    private readonly HistoryStorage _historyStorage;
    private readonly IFileService _fileService;
    private readonly OperationCollectionService _operationCollectionService;

    public OperationDirectoryService(
        OperationEvents events,
        OperationDirectoryStorage storage,
        ProjectAccessor projectAccessor,
        HistoryStorage historyStorage,
        IFileService fileService,
        OperationCollectionService operationCollectionService)
    {
        _events = events;
        _storage = storage;
        _projectAccessor = projectAccessor;
        _historyStorage = historyStorage;
        _fileService = fileService;
        _operationCollectionService = operationCollectionService;
    }

    public async Task DirectoryCreated(string path)
    {
        var directory = await _storage.Load(_projectAccessor.ActiveProject, path);

        _events.OnOperationDirectoryCreated(directory, true);
    }

    /// <summary>
    /// The folder has already moved on disk, so only history and collection entries are updated
    /// here, not the folder itself.
    /// </summary>
    public async Task DirectoryMoved(string oldPath, string newPath)
    {
        await _historyStorage.MoveOperationDirectory(_projectAccessor.ActiveProject, oldPath, newPath);
        await _operationCollectionService.MoveOperationDirectory(_projectAccessor.ActiveProject, oldPath, newPath);

        _events.OnOperationDirectoryMoved(new MoveInformation(oldPath, newPath, _projectAccessor.ActiveProject), true);
    }

    /// <summary>
    /// Both deletion events fire at once because the directory is already gone.
    /// </summary>
    public Task DirectoryDeleted(string path)
    {
        _events.OnOperationDirectoryStartDeleting(path, true);
        _events.OnOperationDirectoryDeleted(path, true);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Throws if the directory exists; otherwise the last of the newly created directories is
    /// returned as the requested one. For example, with only "a" present, "a/b/c" creates and
    /// announces a/b and a/b/c.
    /// </summary>
    public OperationDirectory CreateOperationDirectory(string path)
    {
        path = _projectAccessor.ActiveProject.ToAbsPath(path);

        if (_fileService.DirectoryExists(path))
        {
            throw new DirectoryAlreadyExistsException(path);
        }

        return CreateMissingOperationDirectories(path).Last();
    }

    public IEnumerable<OperationDirectory> CreateMissingOperationDirectories(string path)
    {
        var newDirs = _storage.CreateMissingDirectories(_projectAccessor.ActiveProject, path);

        foreach (var newDir in newDirs)
        {
            _events.OnOperationDirectoryCreated(newDir);
        }

        return newDirs;
    }

    /// <summary>
    /// Same pattern as collection deletion: StartDeleting carries the given path and Deleted the
    /// absolute one. The first storage failure is wrapped in DirectoryDeleteException and stops the
    /// loop.
    /// </summary>
    public void DeleteOperationDirectories(IEnumerable<string> paths)
    {
        foreach (var path in paths)
        {
            _events.OnOperationDirectoryStartDeleting(path);

            var fullPath = _projectAccessor.ActiveProject.ToAbsPath(path);
            try
            {
                _storage.DeleteOperationDirectory(fullPath);
            }
            catch (Exception ex)
            {
                throw new DirectoryDeleteException(ex);
            }

            _events.OnOperationDirectoryDeleted(fullPath);
        }
    }

    public async Task DuplicateOperationDirectory(string sourcePath, string targetPath)
    {
        if (_fileService.DirectoryExists(targetPath))
        {
            throw new DirectoryAlreadyExistsException(targetPath);
        }

        // The copy is loaded back from storage so the created event carries its contents.
        _storage.DuplicateOperationDirectory(sourcePath, targetPath);
        var directory = await _storage.Load(_projectAccessor.ActiveProject, targetPath);
        _events.OnOperationDirectoryCreated(directory);
    }

    /// <summary>
    /// Case-only renames skip the existence check. Order: storage move, history, collection
    /// entries, then the event.
    /// </summary>
    public async Task MoveOperationDirectory(string oldPath, string newPath)
    {
        if (!oldPath.Equals(newPath, StringComparison.OrdinalIgnoreCase))
        {
            if (_fileService.DirectoryExists(newPath))
            {
                throw new DirectoryAlreadyExistsException(newPath);
            }
        }

        _storage.MoveOperationDirectory(oldPath, newPath);
        await _historyStorage.MoveOperationDirectory(_projectAccessor.ActiveProject, oldPath, newPath);
        await _operationCollectionService.MoveOperationDirectory(_projectAccessor.ActiveProject, oldPath, newPath);

        _events.OnOperationDirectoryMoved(new MoveInformation(oldPath, newPath, _projectAccessor.ActiveProject));
    }

    /// <summary>
    /// Loads with a null directory path and returns the result as the project's directory.
    /// </summary>
    public Task<OperationDirectory> LoadProjectDirectory()
    {
        return _storage.Load(_projectAccessor.ActiveProject, null);
    }

    public bool OperationDirectoryExists(string path)
    {
        return _fileService.DirectoryExists(path);
    }
}
