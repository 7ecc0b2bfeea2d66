/*
 * Manages the active project's import streams and runs their importer adapters. Creating, saving
 * or removing a stream edits the project's list, stores the project, then raises
 * ImportStreamsChanged. A run first resolves each stream's adapter by importer name and may skip
 * when caches are current. It then loads all operations once, grouped by invoker, and imports each
 * stream under the shared importer lock. After each import it creates missing operation files and
 * reports operations the importer does not cover. For the whole run, the importer state shows as
 * running and a status message is displayed.
 */
using Belvara.Common.Utils;
using Belvara.Core.Api.Importer;
using Belvara.Core.Models.StatusMessages;
using Belvara.Core.Operations;
using Belvara.Core.Projects;
using Belvara.Core.Resources;
using Belvara.Core.StatusMessages;
using Belvara.Core.Utils;
using Belvara.Data;
using Belvara.Data.Api.Models;
using Belvara.Data.Models;
using Belvara.Infra.Adapters;
using System.IO.Abstractions;

namespace Belvara.Core.Importer;

public class ImporterService
{
    /// <summary>
    /// Shared instance; each import holds a lock acquired from it for the whole import step.
    /// </summary>
    private readonly ImporterLock _importerLock;

    private readonly ProjectAccessor _projectAccessor;
    private readonly AdapterProvider<string, IImporterAdapter> _importers;
    private readonly ImporterEvents _events;
    private readonly ProjectService _projectService;
    private readonly OperationService _operationService;
    private readonly OperationDirectoryService _operationDirectoryService;
    private readonly ImportStreamStorage _importStreamStorage;
    private readonly StatusMessageService _statusMessageService;
    private readonly IFileSystem _fileSystem;

    public ImporterService(
        AdapterProvider<string, IImporterAdapter> importers,
        ProjectAccessor projectAccessor,
        ImporterEvents events,
        ProjectService projectService,
        OperationService operationService,
        OperationDirectoryService operationDirectoryService,
        ImportStreamStorage importStreamStorage,
        ImporterLock importerLock,
        StatusMessageService statusMessageService,
        IFileSystem fileSystem)
    {
        _importers = importers;
        _projectAccessor = projectAccessor;
        _events = events;
        _projectService = projectService;
        _operationService = operationService;
        _operationDirectoryService = operationDirectoryService;
        _importStreamStorage = importStreamStorage;
        _importerLock = importerLock;
        _statusMessageService = statusMessageService;
        _fileSystem = fileSystem;
    }

    public List<ImportStream> GetImportStreams()
    {
        // Returns the project's own list, not a copy, so changes by callers affect the active
        // project.
        return _projectAccessor.ActiveProject.ImportStreams;
    }

    public ImportStream GetImportStream(Guid id)
    {
        // Single throws when no stream, or more than one, has the id.
        return _projectAccessor.ActiveProject.ImportStreams.Single(x => x.Id == id);
    }

    public async Task RunImporters(bool allowCache)
    {
        // Each stream is paired with its adapter before any cache check or import, so an
        // unresolvable importer name fails the run up front.
        var importers = _projectAccessor.ActiveProject.ImportStreams.Select(x => (importer: GetImporter(x), importStream: x)).ToArray();

        if (allowCache)
        {
            var updated = true;

            foreach (var (importer, importStream) in importers)
            {
                // The non-short-circuit &= makes every importer's cache check run even after one
                // reports stale. An empty stream list counts as up to date and returns without
                // raising any event.
                updated &= await importer.IsCacheUpToDate(importStream);
            }

            if (updated)
            {
                return;
            }
        }

        // The usings dispose in reverse order: the status message first, then the state handle,
        // which raises Idle. This happens on success and on exception.
        using var run = _events.SetImportStateRunning();
        using var statusMessage = InProgressMessage();

        // Operations are loaded once and grouped by invoker name. Operations created during this
        // run are therefore absent from the snapshot used for the unimported lists.
        var allOperations = await _operationService.LoadRawOperationDetails();
        var allOperationsByInvoker = allOperations.GroupBy(x => x.InvokerName)
            .ToDictionary(x => x.Key, x => x.ToList() as IReadOnlyCollection<IOperationWithDetail>);

        var exceptions = new MultiExceptionUtil();

        foreach (var (importer, importStream) in importers)
        {
            try
            {
                // A failing stream is recorded and the loop continues, so one broken importer does
                // not stop the others.
                await RunSingleImporter(importer, importStream, allowCache, allOperationsByInvoker);
            }
            catch (Exception ex)
            {
                exceptions.AddException(ex);
            }
        }

        // Raised after all streams, with the operations whose ImportStreamId no longer matches any
        // stream in the project.
        var unimportedOperations = GetOperationsWithDeletedImportStream(allOperations);
        _events.OnUnimportedOperationsChanged(unimportedOperations);

        // Success is marked once every stream has been attempted. Exceptions collected in the loop
        // are rethrown only after that.
        statusMessage.Success();

        exceptions.ThrowIfNeeded();
    }

    /*
     * We need a separate method here to skip the cache check and not show the typical "Running importers" status message.
     * The goal here is to run only the importer related to the current invocation, and to not interfere with the Invocations.
     */
    public async Task RunImporterForInvocation(Guid importStreamId)
    {
        var importStream = GetImportStream(importStreamId);
        var importer = GetImporter(importStream);

        if (!importer.IsRequiredForInvocation)
        {
            return;
        }

        // Held only around the import; no state event, status message or operation creation
        // happens here.
        using var importerLock = await _importerLock.AcquireAsync();

        await importer.Import(importStream, allowCache: true);
    }

    public async Task RunImporter(Guid id, bool allowCache)
    {
        var importStream = GetImportStream(id);
        var importer = GetImporter(importStream);

        // The && skips the cache check entirely when allowCache is false.
        if (allowCache && await importer.IsCacheUpToDate(importStream))
        {
            return;
        }

        using var run = _events.SetImportStateRunning();
        using var statusMessage = InProgressMessage();

        var allOperations = await _operationService.LoadRawOperationDetails();
        var allOperationsByInvoker = allOperations.GroupBy(x => x.InvokerName)
            .ToDictionary(x => x.Key, x => x.ToList() as IReadOnlyCollection<IOperationWithDetail>);

        // Unlike RunImporters, an exception here propagates directly. The using declarations still
        // dispose the status message and the running state.
        await RunSingleImporter(importer, importStream, allowCache, allOperationsByInvoker);

        var unimportedOperations = GetOperationsWithDeletedImportStream(allOperations);
        _events.OnUnimportedOperationsChanged(unimportedOperations);

        statusMessage.Success();
    }

    public async Task<ImportStream> CreateImportStream(ImportStream importStream)
    {
        var project = _projectAccessor.ActiveProject;

        // Names are compared with ordinal, case-sensitive equality. The check throws before the
        // project is changed.
        if (project.ImportStreams.Any(x => x.Name == importStream.Name))
        {
            throw new Exceptions.ImporterAlreadyExistsException(importStream.Name);
        }

        // The in-memory list changes before the project is stored, so a failed store still leaves
        // the stream in the active project's list.
        project.ImportStreams.Add(importStream);

        await _projectService.StoreProject(project);

        _events.OnImportStreamsChanged(project.ImportStreams, false);

        return importStream;
    }

    public async Task<ImportStream> SaveImportStream(ImportStream importStream)
    {
        var project = _projectAccessor.ActiveProject;

        // The stream's own Id is excluded, so saving under its current name passes.
        if (project.ImportStreams.Any(x => x.Name == importStream.Name && x.Id != importStream.Id))
        {
            throw new Exceptions.ImporterAlreadyExistsException(importStream.Name);
        }

        // FindIndex returns -1 for an unknown Id, and the list indexer then throws
        // ArgumentOutOfRangeException.
        var index = project.ImportStreams.FindIndex(x => x.Id == importStream.Id);

        project.ImportStreams[index] = importStream;

        await _projectService.StoreProject(project);

        _events.OnImportStreamsChanged(project.ImportStreams, false);

        return importStream;
    }

    public async Task RemoveImportStream(Guid id)
    {
        var project = _projectAccessor.ActiveProject;

        var importStream = project.ImportStreams.Find(x => x.Id == id);

        // An unknown id is a no-op, with no store and no event.
        if (importStream == null)
        {
            return;
        }

        project.ImportStreams.Remove(importStream);

        await _projectService.StoreProject(project);

        // Storage is notified only after the project without the stream has been stored.
        await _importStreamStorage.ImportStreamDeleted(importStream);

        _events.OnImportStreamsChanged(project.ImportStreams, false);
    }

    public Type GetImportStreamOptionsType(string importerName)
    {
        var importer = _importers.GetRequiredAdapter(importerName);
        return importer.OptionsType;
    }

    private async Task RunSingleImporter(
        IImporterAdapter importer,
        ImportStream importStream,
        bool allowCache,
        IReadOnlyDictionary<string, IReadOnlyCollection<IOperationWithDetail>> operationsByInvoker)
    {
        // The lock is held until the method ends, covering the import, operation creation and the
        // unimported computation.
        using var importerLock = await _importerLock.AcquireAsync();

        await importer.Import(importStream, allowCache);

        await CreateMissingOperations(importStream, importer, operationsByInvoker);

        // Only this invoker's operations linked to this stream are compared; an invoker with no
        // operations yields an empty sequence.
        var loadedOperations = operationsByInvoker.GetValueOrDefault(importer.InvokerName)
            ?.Where(x => x.ImportStreamId == importStream.Id) ?? [];
        var unimportedOperations = importer.GetUnimportedOperations(importStream, loadedOperations).ToList();
        _events.OnUnimportedOperationsChanged(unimportedOperations);
    }

    private async Task CreateMissingOperations(
        ImportStream importStream,
        IImporterAdapter importer,
        IReadOnlyDictionary<string, IReadOnlyCollection<IOperationWithDetail>> operationsByInvoker)
    {
        if (!importStream.CreateMissingOperations)
        {
            return;
        }

        // Unlike the unimported check, this passes all of the invoker's operations, not just those
        // linked to this stream.
        var loadedOperations = operationsByInvoker.GetValueOrDefault(importer.InvokerName) ?? [];

        var missingOperations = importer.BuildMissingOperations(importStream, loadedOperations).ToList();

        if (missingOperations.Count == 0)
        {
            return;
        }

        var operationFileExtLength = ".krop".Length;
        // Existing paths drop their last five characters, the length of ".krop", so
        // "orders/get.krop" becomes "orders/get" and can be compared with the extensionless
        // generated names.
        var existingOperationPaths = loadedOperations.Select(op => op.ProjectRelativePath[..^operationFileExtLength]).ToHashSet();

        foreach (var (operationFileName, content) in missingOperations)
        {
            // Trailing dots are removed, then leading and trailing separators; on Unix
            // "/users/list." becomes "users/list".
            var normalizedOperationFileName = operationFileName.TrimEnd('.').Trim(Path.DirectorySeparatorChar);

            // The prefix match ignores case. With prefix "api", "api/users/list" loses the prefix
            // and the following separator and becomes "users/list".
            if (importStream.TrimOperationsDirectoryPrefix != null &&
                normalizedOperationFileName.StartsWith(importStream.TrimOperationsDirectoryPrefix, StringComparison.OrdinalIgnoreCase))
            {
                normalizedOperationFileName = normalizedOperationFileName[importStream.TrimOperationsDirectoryPrefix.Length..];
                normalizedOperationFileName = normalizedOperationFileName.TrimStart(Path.DirectorySeparatorChar);
            }

            // The name is placed under the configured directory, so "imported" and "users/list"
            // join to "imported/users/list".
            if (importStream.CreateMissingOperationsDirectory != null)
            {
                normalizedOperationFileName =
                    _fileSystem.Path.Join(importStream.CreateMissingOperationsDirectory, normalizedOperationFileName);
            }

            // The generated name is added to the set right away, so two missing operations with
            // the same name in one run get distinct names.
            normalizedOperationFileName = UniqueNameGenerator.GenerateUniqueName(normalizedOperationFileName, existingOperationPaths);
            existingOperationPaths.Add(normalizedOperationFileName);

            // Path.GetDirectoryName returns null for a root path, which throws here. The
            // directories are created before the operation file.
            var dir = Path.GetDirectoryName(normalizedOperationFileName) ??
                      throw new InvalidOperationException("couldn't get directory name for file name " + normalizedOperationFileName);
            _operationDirectoryService.CreateMissingOperationDirectories(dir);

            // The operation is created with this stream's id, so later runs recognise it as
            // belonging to the stream.
            await _operationService.CreateOperation(importer.InvokerName, normalizedOperationFileName, content, importStream.Id);
        }
    }

    private List<IOperation> GetOperationsWithDeletedImportStream(IEnumerable<IOperation> allOperations)
    {
        // The Select is deferred, so each Contains call walks the project's current stream list
        // again. Operations without a stream id are never included.
        var importStreamIds = _projectAccessor.ActiveProject.ImportStreams.Select(x => x.Id);

        return allOperations
            .Where(x => x.ImportStreamId.HasValue && !importStreamIds.Contains(x.ImportStreamId.Value))
            .ToList();
    }

    /// <summary>
    /// The adapter is looked up by the stream's ImporterName.
    /// </summary>
    private IImporterAdapter GetImporter(IImportStream importStream) => _importers.GetRequiredAdapter(importStream.ImporterName);

    /// <summary>
    /// A new status message is created per call; callers dispose it through a using declaration.
    /// </summary>
    private InProgressStatusMessage InProgressMessage() =>
        _statusMessageService.InProgress(
            StatusMessageCategory.RunningImporters,
            Strings.StatusMessage_Importers_Running,
            Strings.StatusMessage_Importers_Succeeded,
            Strings.StatusMessage_Importers_Failed
        );
}
