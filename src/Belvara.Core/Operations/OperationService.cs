/*
 * Manages operation files inside the active project: it creates, loads, stores, moves, duplicates,
 * resets and deletes them, and it reacts to file-watcher notifications. Each change goes through
 * operation storage and keeps history and collection storage in step where paths change. It then
 * raises an operation event whose external flag is true for watcher-driven changes and false for
 * changes made through the service. Invoker-specific work, such as detail instance types, request
 * objects and templates, is found by invoker name through adapter providers. Loaded operations
 * have auth and client-certificate ids cleared when the active project no longer holds them.
 */
using Belvara.Common.Extensions;
using Belvara.Core.Api.Auth;
using Belvara.Core.Api.Invoker;
using Belvara.Core.Api.Operations;
using Belvara.Core.Exceptions;
using Belvara.Core.Projects;
using Belvara.Core.Utils;
using Belvara.Data;
using Belvara.Data.Api.Extensions;
using Belvara.Data.Api.FileSystem;
using Belvara.Data.Api.Models;
using Belvara.Data.Models;
using Belvara.Data.Utils;
using Belvara.Infra.Adapters;

namespace Belvara.Core.Operations;

public class OperationService : IFileWatcher, IOperationService
{
    /// <summary>
    /// Appended to new operation paths and used to list sibling operation files when a unique name
    /// is needed.
    /// </summary>
    private const string OperationFileExtension = ".krop";

    private readonly OperationStorage _storage;
    private readonly ProjectAccessor _projectAccessor;
    private readonly AdapterProvider<string, IOperationInvokerFactoryAdapter> _operationFactoryAdapter;
    private readonly AdapterProvider<string, IOperationTemplateProviderAdapter> _operationTemplateProviderAdapter;
    private readonly OperationEvents _events;
    private readonly IOperationDetailTypeProvider _operationDetailTypeProvider;
    private readonly HistoryStorage _historyStorage;
    private readonly DirectorySettings.DirectorySettingsService _directorySettingsService;
    private readonly IFileService _fileService;
    private readonly OperationDirectoryService _operationDirectoryService;
    private readonly OperationCollectionService _operationCollectionService;

    public OperationService(
        OperationStorage storage,
        AdapterProvider<string, IOperationInvokerFactoryAdapter> operationFactoryAdapter,
        AdapterProvider<string, IOperationTemplateProviderAdapter> operationTemplateProviderAdapter,
        ProjectAccessor projectAccessor,
        OperationEvents events,
        IOperationDetailTypeProvider operationDetailTypeProvider,
        HistoryStorage historyStorage,
        DirectorySettings.DirectorySettingsService directorySettingsService,
        IFileService fileService,
        OperationDirectoryService operationDirectoryService,
        OperationCollectionService operationCollectionService)
    {
        _storage = storage;
        _operationFactoryAdapter = operationFactoryAdapter;
        _operationTemplateProviderAdapter = operationTemplateProviderAdapter;
        _projectAccessor = projectAccessor;
        _events = events;
        _operationDetailTypeProvider = operationDetailTypeProvider;
        _historyStorage = historyStorage;
        _directorySettingsService = directorySettingsService;
        _fileService = fileService;
        _operationDirectoryService = operationDirectoryService;
        _operationCollectionService = operationCollectionService;
    }

    /// <summary>
    /// Called by the file watcher; the event is raised with external set to true so
    /// listeners can tell it apart from changes made through this service.
    /// </summary>
    public async Task FileCreated(string path)
    {
        // A file that disappears before the delayed watcher call is handled throws
        // FileNotFoundException here, and it is swallowed so no created event fires for it.
        try
        {
            var operation = await LoadOperation(path);

            _events.OnOperationCreated(operation, external: true);
        }
        catch (FileNotFoundException)
        {
        }
    }

    public async Task FileChanged(string path)
    {
        try
        {
            var operation = await LoadOperation(path);

            _events.OnOperationChanged(operation, external: true);
        }
        catch (FileNotFoundException)
        {
            // Ignore, file may be deleted after creating, but file watcher is delayed
        }
    }

    public async Task FileMoved(string oldPath, string newPath)
    {
        // History is moved before collections, and the moved event is raised only after both
        // awaits finish, so a failure in either means no event.
        await _historyStorage.MoveOperation(_projectAccessor.ActiveProject, oldPath, newPath);
        await _operationCollectionService.MoveOperation(_projectAccessor.ActiveProject, oldPath, newPath);

        _events.OnOperationMoved(new MoveInformation(oldPath, newPath, _projectAccessor.ActiveProject), external: true);
    }

    public Task FileDeleted(string path)
    {
        // No storage or history cleanup happens here because the file is already gone.
        // Start-deleting is still raised before deleted, giving listeners the same two-step
        // sequence as DeleteOperations.
        _events.OnOperationStartDeleting(path, external: true);
        _events.OnOperationDeleted(path, external: true);

        return Task.CompletedTask;
    }

    public async Task CreateOperation(string invokerName, string path, string? templateId, Guid? importStreamId)
    {
        // The type returned for the invoker must implement IOperationWithDetail or this cast
        // throws InvalidCastException.
        var newOperation = (IOperationWithDetail)_operationDetailTypeProvider!.GetOperationWithDetailsType(invokerName).NewInstance();
        newOperation.InvokerName = invokerName;
        newOperation.ImportStreamId = importStreamId;

        var adapter = _operationTemplateProviderAdapter!.GetRequiredAdapter(invokerName);
        // A null templateId selects the adapter's default template; any other value selects that
        // named template.
        if (templateId == null)
        {
            adapter.ApplyDefaultTemplate(newOperation);
        }
        else
        {
            adapter.ApplyTemplate(newOperation, templateId);
        }

        // GetNewRequest receives the operation after its template has been applied. The single
        // request it builds is added before the path-based overload validates and persists the
        // operation.
        var newRequest = GetNewRequest(newOperation);
        newOperation.AddRequest(newRequest);

        await CreateOperation(newOperation, path);
    }

    /// <summary>
    /// Paths are handled one at a time. If a load or delete throws, earlier paths stay deleted, and
    /// the failing path has had start-deleting raised without a matching deleted event.
    /// </summary>
    public async Task DeleteOperations(IEnumerable<string> paths)
    {
        foreach (var path in paths)
        {
            _events.OnOperationStartDeleting(path, external: false);

            // The full detail is loaded because storage deletion takes an operation object;
            // history entries are then removed by that operation's path.
            var operation = await LoadOperationWithDetails(path);

            await _storage.DeleteOperation(operation);
            await _historyStorage.DeleteEntries(_projectAccessor.ActiveProject, operation.Path);

            _events.OnOperationDeleted(path, external: false);
        }
    }

    public async Task CreateOperation(IOperationWithDetail operation, string path, bool renameIfAlreadyExists = false)
    {
        // The path is made absolute against the active project before the extension step. For
        // example, "get" becomes "get.krop", "get.krop" is left alone, and "get.KROP" becomes
        // "get.KROP.krop" because the check is ordinal and case-sensitive.
        path = _projectAccessor.ActiveProject.ToAbsPath(path);
        if (!path.EndsWith(OperationFileExtension, StringComparison.Ordinal))
        {
            path += OperationFileExtension;
        }

        // This ordinal prefix check runs after the extension is added and before any directory is
        // created, so nothing is written outside the project directory.
        if (!path.StartsWith(_projectAccessor.ActiveProject.GetDirectoryName(), StringComparison.Ordinal))
        {
            throw new InvalidOperationException($"Can only create operations inside the project directory");
        }

        var directoryName = Path.GetDirectoryName(path) ?? throw new InvalidOperationException($"couldn't get directory name for file name {path}");
        // Missing parent directories are created before the existence check, so they remain even
        // if creation then fails with FileAlreadyExistsException.
        _operationDirectoryService.CreateMissingOperationDirectories(directoryName);

        if (_fileService.Exists(path))
        {
            if (!renameIfAlreadyExists)
            {
                throw new FileAlreadyExistsException(path);
            }

            (path, operation.Name) = GenerateUniqueOperationName(path);
        }

        // The path is set before storing, so both storage and the created event see the final
        // path, which may have been renamed.
        operation.SetPath(path);

        await _storage.CreateOperation(_projectAccessor.ActiveProject, operation);

        _events.OnOperationCreated(operation, external: false);
    }

    public async Task StoreOperation(IOperationWithDetail operation)
    {
        // Once an auth config is assigned, ResetAuth is cleared before saving; with no AuthId the
        // flag keeps its current value.
        if (operation.AuthId != null)
        {
            operation.ResetAuth = false;
        }

        await _storage.StoreOperationDetail(_projectAccessor.ActiveProject, operation);

        _events.OnOperationChanged(operation, external: false);
    }

    public Task<T> LoadOperation<T>(string path)
        where T : Operation, new()
    {
        return _storage.LoadOperation<T>(_projectAccessor.ActiveProject, path);
    }

    public Task<Operation> LoadOperation(string path)
    {
        return _storage.LoadOperation(_projectAccessor.ActiveProject, path);
    }

    public async Task<IOperationWithDetail> LoadOperationWithDetails(string operationPath)
    {
        var operation = await _storage.LoadOperationDetail(_projectAccessor.ActiveProject, operationPath);
        // Passes the stored detail through the shared post-load step, which clears dangling ids
        // and raises the loaded event.
        return OnOperationWithDetailsLoaded(operation);
    }

    public async Task<IOperationWithDetail> LoadOperationWithDetailsFromHistoryEntry(int historyEntryId)
    {
        var historyEntry = await _historyStorage.GetById(_projectAccessor.ActiveProject, historyEntryId);
        // A missing history entry throws HistoryNotFoundException carrying the id; a found entry's
        // operation gets the same post-load patching as a file load.
        if (historyEntry == null)
        {
            throw new HistoryNotFoundException(historyEntryId);
        }

        return OnOperationWithDetailsLoaded(historyEntry.Operation);
    }

    public Task<List<IOperationWithDetail>> LoadRawOperationDetails()
    {
        // Returns details straight from storage, without the id checks or loaded event that
        // LoadOperationWithDetails applies.
        return _storage.LoadRawOperationDetails(_projectAccessor.ActiveProject);
    }

    public async Task<IOperationWithDetail> LoadOperationForInvocation(string operationPath)
    {
        // Unlike LoadOperationWithDetails, this path raises no loaded event; it only patches the
        // operation for invocation.
        var operation = await _storage.LoadOperationDetail(_projectAccessor.ActiveProject, operationPath);

        // Patch operation with directory values for settings that are supposed to be inherited from the directory, if supported for the operation
        await _directorySettingsService.ApplySettings(operation);

        // Patch AuthConfig, if it no longer exists by just setting it to null
        CheckAuthExists(operation);

        // Patch ClientCertificate, if it no longer exists by just setting it to null
        CheckClientCertificateExists(operation);

        return operation;
    }

    /// <summary>
    /// Creates an empty instance of the invoker's request type and lets the template adapter fill
    /// it from the operation. The request is returned, not attached to the operation.
    /// </summary>
    public object GetNewRequest(IOperationWithDetail operation)
    {
        var invokerName = operation.InvokerName;
        var request = NewRequest(operation.InvokerName);

        var adapter = _operationTemplateProviderAdapter.GetRequiredAdapter(invokerName);
        adapter.ApplyTemplate(operation, request);
        return request;
    }

    public IEnumerable<IOperationTemplate> GetTemplates(string invokerName)
    {
        return _operationTemplateProviderAdapter.GetRequiredAdapter(invokerName).GetTemplates();
    }

    public async Task MoveOperation(string oldPath, string newPath)
    {
        // The existence check is skipped when the paths differ only by case. For example, "a.krop"
        // to "A.krop" is allowed even where the file system reports the target as existing.
        if (!oldPath.Equals(newPath, StringComparison.OrdinalIgnoreCase)
            && _fileService.Exists(newPath))
        {
            throw new FileAlreadyExistsException(newPath);
        }

        // The loaded original keeps the old path for the storage move while a clone carries the
        // new one. Storage, then history, then collections are updated before the moved event.
        var operation = await LoadOperationWithDetails(oldPath);
        var movedOperation = ShallowCloneOperation(operation);
        movedOperation.SetPath(newPath);

        await _storage.MoveOperation(_projectAccessor.ActiveProject, operation, movedOperation);
        await _historyStorage.MoveOperation(_projectAccessor.ActiveProject, oldPath, newPath);
        await _operationCollectionService.MoveOperation(_projectAccessor.ActiveProject, oldPath, newPath);

        _events.OnOperationMoved(new MoveInformation(oldPath, newPath, _projectAccessor.ActiveProject), external: false);
    }

    public async Task DuplicateOperation(string sourcePath, string targetPath)
    {
        // Unlike MoveOperation, a case-only difference is not exempt: any existing target throws.
        if (_fileService.Exists(targetPath))
        {
            throw new FileAlreadyExistsException(targetPath);
        }

        var operation = await LoadOperationWithDetails(sourcePath);
        var targetOperation = ShallowCloneOperation(operation);
        targetOperation.SetPath(targetPath);

        await _storage.DuplicateOperation(_projectAccessor.ActiveProject, operation, targetOperation);

        // The copy is announced as a newly created operation rather than as a change to the
        // source.
        _events.OnOperationCreated(targetOperation, external: false);
    }

    public async Task ResetOperations(IEnumerable<string> paths)
    {
        foreach (var path in paths)
        {
            var operation = await LoadOperationWithDetails(path);
            // Each operation is reset by its invoker's template adapter, saved and announced in
            // turn. Unlike StoreOperation, ResetAuth is not touched.
            _operationTemplateProviderAdapter.GetRequiredAdapter(operation.InvokerName).ResetOperation(operation);
            await _storage.StoreOperationDetail(_projectAccessor.ActiveProject, operation);

            _events.OnOperationChanged(operation, external: false);
        }
    }

    public bool OperationExists(string path)
    {
        // Only checks that a file exists at the path, not that it loads as an operation.
        return _fileService.Exists(path);
    }

    private object NewRequest(string invokerName)
    {
        // The request type comes from the invoker's factory adapter, not from the template
        // adapter.
        return _operationFactoryAdapter.GetRequiredAdapter(invokerName).RequestType.NewInstance();
    }

    /// <summary>
    /// Builds a fresh instance of the invoker's detail type from the source operation. Callers can
    /// then give the copy a new path while the loaded original keeps the old one.
    /// </summary>
    private IOperationWithDetail ShallowCloneOperation(IOperationWithDetail operation)
    {
        var operationDetailType = _operationDetailTypeProvider.GetOperationWithDetailsType(operation.InvokerName);
        return (IOperationWithDetail)operationDetailType.NewInstance(operation);
    }

    private void CheckAuthExists(IOperationWithDetail operation)
    {
        // An id with no matching auth config in the active project is set to null; a null id or a
        // matching id is left unchanged.
        if (operation.AuthId != null && !_projectAccessor.ActiveProject.AuthConfigs.Any(ac => ac.Id == operation.AuthId.Value))
        {
            operation.AuthId = null;
        }
    }

    private void CheckClientCertificateExists(IOperationWithDetail operation)
    {
        // Same rule as for auth: a certificate id with no match in the active project's
        // certificates becomes null.
        if (operation.ClientCertificateId != null && !_projectAccessor.ActiveProject.Certificates.Any(ac => ac.Id == operation.ClientCertificateId.Value))
        {
            operation.ClientCertificateId = null;
        }
    }

    /// <summary>
    /// Shared post-load step for file and history loads. The loaded event fires only after dangling
    /// ids are cleared, so listeners see the patched operation.
    /// </summary>
    private IOperationWithDetail OnOperationWithDetailsLoaded(IOperationWithDetail operation)
    {
        CheckAuthExists(operation);
        CheckClientCertificateExists(operation);
        _events.OnOperationWithDetailsLoaded(operation);

        return operation;
    }

    private (string Path, string Name) GenerateUniqueOperationName(string operationPath)
    {
        var directory = Path.GetDirectoryName(operationPath);
        var initialName = Path.GetFileNameWithoutExtension(operationPath);

        // Only operation files directly in the target directory are collected, by name without
        // extension, and UniqueNameGenerator picks a name outside that set.
        var existingFiles = _fileService
            .GetAllFilesByExtension(directory, OperationFileExtension, SearchOption.TopDirectoryOnly)
            .Select(f => Path.GetFileNameWithoutExtension(f))
            .ToHashSet();

        var operationName = UniqueNameGenerator.GenerateUniqueName(initialName, existingFiles);
        var filename = operationName + OperationFileExtension;
        var operationFilePath = Path.Join(directory, filename);

        // The path and the returned file name both end with the operation extension added to the
        // generated name.
        return (operationFilePath, filename);
    }
}
