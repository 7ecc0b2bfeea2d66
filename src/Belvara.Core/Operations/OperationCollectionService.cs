/*
 * Creates, loads, moves, duplicates and deletes operation collection files (".krcol") in the
 * active project. It also rewrites a collection's stored operation list when operations or
 * operation directories move. A collection keeps its operation entries as paths relative to its
 * own location, so every change of folder takes the same two steps: entries are resolved to
 * absolute paths against the old location, then made relative again against the new one. Methods
 * called by the app raise OperationEvents with external left false. The IFileWatcher callbacks
 * raise the same events with external true for changes already made on disk. Create and Duplicate
 * first require a paid plan.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Belvara.Core.Api.Operations;
using Belvara.Core.Exceptions;
using Belvara.Core.Projects;
using Belvara.Data;
using Belvara.Data.Api.FileSystem;
using Belvara.Data.Api.Models;
using Belvara.Data.Api.Extensions;
using Belvara.Data.Models;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using static Belvara.Core.Resources.Strings;
using Belvara.Core.Api.Subscription;
using Belvara.Core.Api.Projects;

namespace Belvara.Core.Operations;

public class OperationCollectionService : IFileWatcher
{
    private readonly OperationCollectionStorage _storage;
    private readonly OperationStorage _operationStorage;
    private readonly IProjectAccessor _projectAccessor;
    private readonly OperationDirectoryStorage _operationDirectoryStorage;
    private readonly IFileService _fileService;
    private readonly OperationEvents _events;
    private readonly ISubscriptionPlanService _subscriptionPlanService;
    private readonly ILogger<OperationCollectionService> _logger;

    public OperationCollectionService(
        OperationCollectionStorage storage,
        IProjectAccessor projectAccessor,
        OperationStorage operationStorage,
        OperationDirectoryStorage operationDirectoryStorage,
        IFileService fileService,
        OperationEvents events,
        ISubscriptionPlanService subscriptionPlanService,
        ILogger<OperationCollectionService> logger)
    {
        _storage = storage;
        _projectAccessor = projectAccessor;
        _operationStorage = operationStorage;
        _operationDirectoryStorage = operationDirectoryStorage;
        _fileService = fileService;
        _events = events;
        _subscriptionPlanService = subscriptionPlanService;
        _logger = logger;
    }

    /// <summary>
    /// Accepts a project-relative or absolute path; for example "api/users" becomes the absolute
    /// project path joined with "api/users.krcol". Missing parent directories are created and
    /// announced before the file itself is checked and written.
    /// </summary>
    public async Task Create(string path)
    {
        EnsurePaidPlan();

        path = _projectAccessor.ActiveProject.ToAbsPath(path);

        // The suffix check is case-sensitive, so only an exact ".krcol" ending is left alone.
        if (!path.EndsWith(".krcol", StringComparison.Ordinal))
        {
            path += ".krcol";
        }

        if (!path.StartsWith(_projectAccessor.ActiveProject.GetDirectoryName(), StringComparison.Ordinal))
        {
            throw new InvalidOperationException("Can only create collections inside the project directory");
        }

        var directory = Path.GetDirectoryName(path) ?? throw new InvalidOperationException("couldn't get directory name for file name " + path);
        // The returned directories are announced one by one, so listeners see them before the
        // collection's own created event.
        var newDirectories = _operationDirectoryStorage.CreateMissingDirectories(_projectAccessor.ActiveProject, directory);
        foreach (var newDirectory in newDirectories)
        {
            _events.OnOperationDirectoryCreated(newDirectory);
        }

        if (_fileService.Exists(path))
        {
            throw new FileAlreadyExistsException(path);
        }

        var operationCollection = new OperationCollection();
        operationCollection.SetPath(path);
        await _storage.Store(operationCollection);

        _events.OnOperationCollectionCreated(operationCollection);
    }

    public async Task<OperationCollectionWithDetails> Load(string path)
    {
        // LoadDetail reads the collection file; its Operations entries are relative to the
        // collection, and OperationDetails is rebuilt here with the same order and count.
        var operationCollection = await _storage.LoadDetail(_projectAccessor.ActiveProject, path);
        operationCollection.OperationDetails = new List<OperationCollectionOperation>(operationCollection.Operations.Count);

        foreach (var operationPath in operationCollection.Operations)
        {
            var operationName = Path.GetFileNameWithoutExtension(operationPath);
            var absolutePath = operationCollection.ToAbsPath(operationPath);

            OperationCollectionOperation operation;

            // A failing operation does not fail the whole load: the error is logged and a
            // placeholder carrying path, name and FailedToLoad = true takes its slot.
            try
            {
                operation = await _operationStorage.LoadOperation<OperationCollectionOperation>(_projectAccessor.ActiveProject, absolutePath);
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Error while loading operation {OperationPath} in operation collection", operationPath);

                operation = new OperationCollectionOperation
                {
                    Path = absolutePath,
                    Name = operationName,
                    ProjectRelativePath = _projectAccessor.ActiveProject.ToRelPath(absolutePath),
                    FailedToLoad = true,
                };
            }

            // Joins the entry's folder, relative to the collection, with its file name minus
            // extension, so sub/get.x yields sub/get, and an entry in the collection's own folder
            // yields just its name.
            operation.CollectionRelativePathWithoutExtension = Path.Join(Path.GetDirectoryName(operationCollection.ToRelPath(absolutePath)), operationName);

            operationCollection.OperationDetails.Add(operation);
        }

        return operationCollection;
    }

    /// <summary>
    /// Builds a collection for a directory without reading or writing a collection file. Path and
    /// DirectoryPath are both set to the directory, so entries come out relative to it. Operations
    /// and OperationDetails are filled in step from every operation in AllOperations.
    /// </summary>
    public async Task<OperationCollectionWithDetails> LoadTemporaryDirectoryCollection(string directoryPath)
    {
        var directory = await _operationDirectoryStorage.Load(_projectAccessor.ActiveProject, directoryPath);

        var collection = new OperationCollectionWithDetails { DirectoryPath = directoryPath, Path = directoryPath, ProjectRelativePath = _projectAccessor.ActiveProject.ToRelPath(directoryPath), Name = "temporary-directory-collection" };

        foreach (var operation in directory.AllOperations)
        {
            var operationName = Path.GetFileNameWithoutExtension(operation.Path);
            var absolutePath = collection.ToAbsPath(operation.Path);

            var operationDetail = new OperationCollectionOperation(operation)
            {
                CollectionRelativePathWithoutExtension = Path.Join(Path.GetDirectoryName(collection.ToRelPath(absolutePath)), operationName),
            };

            collection.OperationDetails.Add(operationDetail);
            collection.Operations.Add(collection.ToRelPath(absolutePath));
        }

        return collection;
    }

    /// <summary>
    /// Writes the collection as given and raises no event; MoveOperation and MoveOperationDirectory
    /// raise OperationCollectionChanged themselves after calling it.
    /// </summary>
    public async Task Update(OperationCollection collection)
    {
        await _storage.Store(collection);
    }

    /// <summary>
    /// The existence check is skipped when the paths differ only in case, so a case-only rename is
    /// allowed. Entries are rewritten only when the folder changes, because relative entries stay
    /// valid within the same folder.
    /// </summary>
    public async Task Move(string oldPath, string newPath)
    {
        if (!oldPath.Equals(newPath, StringComparison.OrdinalIgnoreCase))
        {
            if (_fileService.Exists(newPath))
            {
                throw new FileAlreadyExistsException(newPath);
            }
        }

        var needsUpdate = false;
        List<string> operationAbsPaths = [];

        if (Path.GetDirectoryName(oldPath) != Path.GetDirectoryName(newPath))
        {
            // Absolute entry paths must be captured from the old location before the file moves;
            // after the move the same relative entries would resolve against the new folder.
            var oldCollection = await Load(oldPath);
            operationAbsPaths = oldCollection.Operations.ConvertAll(x => oldCollection.ToAbsPath(x));
            needsUpdate = true;
        }

        _storage.Move(oldPath, newPath);

        if (needsUpdate)
        {
            var collection = await _storage.Load(newPath);

            // Example: entry "x/op" in a collection in /p/a resolves to /p/a/x/op; after a move
            // into /p/b it is stored as "../a/x/op".
            collection.Operations = operationAbsPaths.ConvertAll(x => collection.ToRelPath(x));

            await _storage.Store(collection);
        }

        _events.OnOperationCollectionMoved(new MoveInformation(oldPath, newPath, _projectAccessor.ActiveProject));
    }

    /// <summary>
    /// Paths may be project-relative; StartDeleting carries the path as given and Deleted carries
    /// the absolute one. A storage failure is rethrown as DirectoryDeleteException and ends the
    /// loop, so earlier paths stay deleted and later ones are not attempted.
    /// </summary>
    public void Delete(IEnumerable<string> paths)
    {
        foreach (var path in paths)
        {
            _events.OnOperationCollectionStartDeleting(path);

            var fullPath = _projectAccessor.ActiveProject.ToAbsPath(path);
            try
            {
                _storage.Delete(fullPath);
            }
            catch (Exception ex)
            {
                throw new DirectoryDeleteException(ex);
            }

            // This raises OperationCollectionDeleted for the deleted collection.
            _events.OnOperationCollectionDeleted(fullPath);
        }
    }

    /// <summary>
    /// Uses the same absolute-then-relative rewrite as Move, with two differences. The target must
    /// not exist, even when it differs from the source only in case. The copy is always loaded
    /// back, so the created event carries it.
    /// </summary>
    public async Task Duplicate(string sourcePath, string targetPath)
    {
        EnsurePaidPlan();

        if (_fileService.Exists(targetPath))
        {
            throw new FileAlreadyExistsException(targetPath);
        }

        var needsUpdate = false;
        List<string> operationAbsPaths = [];

        // Only update operation list if it moves to another directory
        if (Path.GetDirectoryName(sourcePath) != Path.GetDirectoryName(targetPath))
        {
            var sourceCollection = await Load(sourcePath);
            operationAbsPaths = sourceCollection.Operations.ConvertAll(x => sourceCollection.ToAbsPath(x));
            needsUpdate = true;
        }

        _storage.Duplicate(sourcePath, targetPath);

        var collection = await _storage.Load(targetPath);

        if (needsUpdate)
        {
            collection.Operations = operationAbsPaths.ConvertAll(x => collection.ToRelPath(x));
            await _storage.Store(collection);
        }

        _events.OnOperationCollectionCreated(collection);
    }

    public bool CollectionExists(string path)
    {
        return _fileService.Exists(path);
    }

    /// <summary>
    /// Repoints each entry, in every collection of the project, whose absolute path equals oldPath
    /// by ordinal string equality; the new entry is made relative to its own collection. Only
    /// collections with a match are written and announced.
    /// </summary>
    internal async Task MoveOperation(IProject project, string oldPath, string newPath)
    {
        await foreach (var collection in _storage.LoadAll(project))
        {
            var needsUpdate = false;

            for (var i = 0; i < collection.Operations.Count; ++i)
            {
                var absolutePath = collection.ToAbsPath(collection.Operations[i]);

                if (absolutePath == oldPath)
                {
                    collection.Operations[i] = collection.ToRelPath(newPath);
                    needsUpdate = true;
                }
            }

            if (needsUpdate)
            {
                await Update(collection);
                _events.OnOperationCollectionChanged(collection);
            }
        }
    }

    /// <summary>
    /// Every operation under oldPath is repointed. The check matches whole path segments, so a
    /// sibling such as "/a/b2" does not match oldPath "/a/b".
    /// </summary>
    internal async Task MoveOperationDirectory(IProject project, string oldPath, string newPath)
    {
        await foreach (var collection in _storage.LoadAll(project))
        {
            var needsUpdate = false;

            for (var i = 0; i < collection.Operations.Count; ++i)
            {
                var absolutePath = collection.ToAbsPath(collection.Operations[i]);

                if (absolutePath == oldPath || absolutePath.StartsWith(Path.TrimEndingDirectorySeparator(oldPath) + Path.DirectorySeparatorChar, StringComparison.Ordinal))
                {
                    // Example: oldPath /p/a, newPath /p/z and entry /p/a/op give /p/z/op, which is
                    // then stored relative to the collection again.
                    absolutePath = absolutePath.Replace(oldPath, newPath, StringComparison.Ordinal);
                    collection.Operations[i] = collection.ToRelPath(absolutePath);
                    needsUpdate = true;
                }
            }

            if (needsUpdate)
            {
                await Update(collection);
                _events.OnOperationCollectionChanged(collection);
            }
        }
    }

    /// <summary>
    /// Uses the plain Load without operation details, unlike FileChanged, and marks the created
    /// event as external.
    /// </summary>
    public async Task FileCreated(string path)
    {
        try
        {
            var collection = await _storage.Load(path);
            _events.OnOperationCollectionCreated(collection, true);
        }
        catch (FileNotFoundException)
        {
            // can happen if vscode creates a temporary file
        }
    }

    /// <summary>
    /// Uses the detailed Load, so operations that fail to load show up as placeholders instead of
    /// failing the event.
    /// </summary>
    public async Task FileChanged(string path)
    {
        try
        {
            var collection = await Load(path);
            _events.OnOperationCollectionChanged(collection, true);
        }
        catch (FileNotFoundException)
        {
            // can happen if vscode creates a temporary file
        }
    }

    /// <summary>
    /// The file has already moved on disk, but its entries are still relative to the old folder.
    /// Each entry is joined to the old folder, normalized by GetFullPath, which resolves "..", and
    /// made relative to the new location. For example, "op" from /p/a becomes "../a/op" in /p/b.
    /// </summary>
    public async Task FileMoved(string oldPath, string newPath)
    {
        if (Path.GetDirectoryName(oldPath) != Path.GetDirectoryName(newPath))
        {
            var collection = await _storage.Load(newPath);

            collection.Operations = collection.Operations.ConvertAll(x =>
            {
                var absPath = Path.GetFullPath(Path.Join(Path.GetDirectoryName(oldPath), x));
                return collection.ToRelPath(absPath);
            });

            await _storage.Store(collection);
        }

        _events.OnOperationCollectionMoved(new MoveInformation(oldPath, newPath, _projectAccessor.ActiveProject), true);
    }

    /// <summary>
    /// The file is already gone, so both deletion events are raised back to back with external
    /// true.
    /// </summary>
    public Task FileDeleted(string path)
    {
        _events.OnOperationCollectionStartDeleting(path, true);
        _events.OnOperationCollectionDeleted(path, true);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Shared gate for Create and Duplicate, run before any file work, with the
    /// operation-collection feature key.
    /// </summary>
    private void EnsurePaidPlan()
    {
        _subscriptionPlanService.EnsurePaidPlan(Feature_OperationCollection);
    }
}
