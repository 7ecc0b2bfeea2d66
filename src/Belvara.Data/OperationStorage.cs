/*
 * Loads, saves, moves, copies and deletes operations stored as .krop JSON files, working with
 * three collaborators. The detail type provider picks the concrete detail type by InvokerName
 * while reading. OperationScriptStorage handles the separate script file. A storage hook adapter,
 * looked up per InvokerName, is told about loads and can adjust an operation before save,
 * deletion, move or duplication. ProjectRelativePath is set from Path on each load and save. Move
 * and Duplicate change files first, and write the target JSON again only when the script step or
 * the hook reports a change.
 */
using Belvara.Data.Api.Extensions;
using Belvara.Data.Api.FileSystem;
using Belvara.Data.Api.Models;
using Belvara.Data.Api.StorageHooks;
using Belvara.Data.Exceptions;
using Belvara.Data.Models;
using Belvara.Data.Utils;
using Belvara.Infra.Adapters;

namespace Belvara.Data;

public class OperationStorage
{
    private readonly IFileService _files;
    private readonly AdapterProvider<string, IOperationStorageHookAdapter> _storageHookAdapters;
    private readonly IOperationDetailTypeProvider _operationDetailTypeProvider;
    private readonly OperationScriptStorage _scriptStorage;

    public OperationStorage(IFileService files,
        AdapterProvider<string, IOperationStorageHookAdapter> storageHookAdapters,
        IOperationDetailTypeProvider operationDetailTypeProvider,
        OperationScriptStorage scriptStorage)
    {
        _files = files;
        _storageHookAdapters = storageHookAdapters;
        _operationDetailTypeProvider = operationDetailTypeProvider;
        _scriptStorage = scriptStorage;
    }

    public Task<Operation> LoadOperation(IProject project, string path) =>
        this.LoadOperation<Operation>(project, path);

    public async Task<T> LoadOperation<T>(IProject project, string path) where T : Operation, new()
    {
        path = path.EnsureEndsWith(".krop", StringComparison.Ordinal);
        T operation = await _files.ReadJson<T>(path);

        this.SetTransientFields(project, operation);

        return operation;
    }

    /// <summary>Loads operation details from the file</summary>
    /// <param name="project">The project</param>
    /// <param name="operationPath">Absolute operation path with file extension</param>
    public async Task<IOperationWithDetail> LoadOperationDetail(Project project, string operationPath)
    {
        operationPath = operationPath.EnsureEndsWith(".krop", StringComparison.Ordinal);
        try
        {
            // The lambda maps the InvokerName of the base Operation to the detail type from the
            // provider, and the result is cast to IOperationWithDetail.
            IOperationWithDetail operation = (IOperationWithDetail)await _files.ReadJson(
                operationPath,
                (Operation o) => _operationDetailTypeProvider.GetOperationWithDetailsType(o.InvokerName));

            // The script text is loaded before the hook runs, so OperationLoaded receives the
            // operation with its Content filled.
            await _scriptStorage.LoadScript(operation);

            this.SetTransientFields(project, operation);
            // Unlike MoveOperation and DuplicateOperation, which use GetAdapter and carry on
            // without an adapter, loading uses GetRequiredAdapter for the operation's InvokerName.
            await _storageHookAdapters.GetRequiredAdapter(operation.InvokerName).OperationLoaded(operation);

            return operation;
        }
        catch (UnauthorizedAccessException exception)
        {
            // Access failures and missing files are both rethrown as LoadOperationException
            // wrapping the original exception.
            throw new LoadOperationException(exception);
        }
        catch (FileNotFoundException exception)
        {
            throw new LoadOperationException(exception);
        }
    }

    /// <summary>
    /// Loads all operations from disk, but does not create details.
    /// </summary>
    /// <param name="project">The project</param>
    /// <returns>List of loaded operations</returns>
    public async Task<List<IOperationWithDetail>> LoadRawOperationDetails(Project project)
    {
        string projectDir = project.GetDirectoryName();
        List<IOperationWithDetail> operations = [];

        // Scans every .krop file under the project directory. Unlike LoadOperationDetail, no
        // script is read and no hook runs. A file that fails with one of the caught exceptions is
        // skipped, so one bad file does not end the scan.
        foreach (string krop in _files.GetAllFilesByExtension(projectDir, ".krop", SearchOption.AllDirectories))
        {
            try
            {
                IOperationWithDetail operation = (IOperationWithDetail)await _files.ReadJson(
                    krop,
                    (Operation o) => _operationDetailTypeProvider.GetOperationWithDetailsType(o.InvokerName));

                this.SetTransientFields(project, operation);

                operations.Add(operation);
            }
            catch (EmptyFileException)
            {
                // we ignore those, but previously created dummy objects to make this specific operation
                // modifyable, but since the first save, this operation will be valid (with the correct
                // transport attached), so it doesn't make sense to put dummy objects.
            }
            catch (FileNotFoundException)
            {
                // we don't complain about missing files, because we cannot properly determine that they
                // are actual operation files, this happens in the fast-search at program start (and
                // after that in the very slow fallback method)
            }
            catch (UnauthorizedAccessException)
            {
                // again, we don't now if the file is an operation, so ignoring it is easier than
                // checking this in *every* call
            }
        }

        return operations;
    }

    public async Task CreateOperation(Project project, IOperationWithDetail operation)
    {
        // Only the JSON is written here; no script file is stored, unlike StoreOperationDetail.
        this.SetTransientFields(project, operation);

        await _storageHookAdapters.GetRequiredAdapter(operation.InvokerName).PrepareOperationForSave(operation);
        await _files.StoreAsJson(operation, ".krop", operation.GetType());
    }

    public async Task StoreOperationDetail(Project project, IOperationWithDetail operation)
    {
        this.SetTransientFields(project, operation);

        try
        {
            // StoreScript fills Script.Src and clears Content before the hook and the JSON write,
            // so the .krop file records the script path but not its text.
            await _scriptStorage.StoreScript(operation);
            await _storageHookAdapters.GetRequiredAdapter(operation.InvokerName).PrepareOperationForSave(operation);

            await _files.StoreAsJson(operation, operation.GetType());
        }
        catch (UnauthorizedAccessException exception)
        {
            // Only access failures are wrapped; other exceptions from the script, hook or write
            // pass through unchanged.
            throw new StoreOperationException(exception);
        }
    }

    public async Task DeleteOperation(IOperationWithDetail operation)
    {
        // The hook runs before anything is removed, so it still sees the operation's files in
        // place.
        await _storageHookAdapters.GetRequiredAdapter(operation.InvokerName).PrepareOperationForDeletion(operation);

        _scriptStorage.DeleteScript(operation);
        _files.Delete(operation);
    }

    public async Task MoveOperation(Project project, IOperationWithDetail oldOperation, IOperationWithDetail newOperation)
    {
        // MoveScript runs first because it rewrites newOperation.Script.Src. A true result means
        // that new Src must be saved into the moved .krop file.
        bool needsStore = _scriptStorage.MoveScript(oldOperation, newOperation);

        _files.Move(oldOperation.Path, newOperation.Path);

        // A missing adapter is tolerated here. If one exists, its result is OR-ed in, so either
        // step can ask for a store.
        if (_storageHookAdapters.GetAdapter(oldOperation.InvokerName) is { } adapter)
        {
            needsStore |= await adapter.OperationMoved(oldOperation, newOperation);
        }

        if (needsStore)
        {
            // The store rewrites the file already moved to newOperation.Path, and runs StoreScript
            // and PrepareOperationForSave again on the new operation.
            await this.StoreOperationDetail(project, newOperation);
        }
    }

    public async Task DuplicateOperation(
        Project project, IOperationWithDetail sourceOperation, IOperationWithDetail targetOperation)
    {
        // DuplicateScript may give targetOperation a fresh Src when the two script paths would
        // coincide; the store below persists that change into the copied .krop file.
        bool needsStore = _scriptStorage.DuplicateScript(sourceOperation, targetOperation);

        _files.Copy(sourceOperation.Path, targetOperation.Path);

        if (_storageHookAdapters.GetAdapter(sourceOperation.InvokerName) is { } adapter)
        {
            needsStore |= await adapter.OperationDuplicated(sourceOperation, targetOperation);
        }

        if (needsStore)
        {
            await this.StoreOperationDetail(project, targetOperation);
        }
    }

    private void SetTransientFields(IProject proj, IOperation operation)
    {
        // ProjectRelativePath is recomputed from Path on each call, so after a move it reflects
        // the new location.
        operation.ProjectRelativePath = proj.ToRelPath(operation.Path);
    }
}
