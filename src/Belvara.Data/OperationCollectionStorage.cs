/*
 * Reads and writes operation collections as JSON files with the .krcol extension, and keeps the
 * paths in each collection's Operations list in two forms. Store normalizes the separators before
 * writing. Every load path, and Store after its write, runs AfterLoad to turn them into
 * OS-specific separators. LoadDetail also fills the project-relative and directory fields. LoadAll
 * streams each collection found anywhere under a directory tree.
 */
using Belvara.Common.Extensions;
using Belvara.Common.Utils;
using Belvara.Data.Api.Extensions;
using Belvara.Data.Api.FileSystem;
using Belvara.Data.Api.Models;
using Belvara.Data.Models;

namespace Belvara.Data;

public class OperationCollectionStorage
{
    private readonly IFileService _files;

    public OperationCollectionStorage(IFileService files)
    {
        _files = files;
    }

    public async Task<OperationCollection> Load(string path)
    {
        path = path.EnsureEndsWith(".krcol", StringComparison.Ordinal);
        OperationCollection operationCollection = await _files.ReadJson<OperationCollection>(path);

        // The operation paths are converted to OS-specific separators here, so callers get native
        // separators in memory whatever form the file held.
        this.AfterLoad(operationCollection);

        return operationCollection;
    }

    public async Task<OperationCollectionWithDetails> LoadDetail(IProject project, string path)
    {
        path = path.EnsureEndsWith(".krcol", StringComparison.Ordinal);
        OperationCollectionWithDetails operationCollection = await _files.ReadJson<OperationCollectionWithDetails>(path);
        // Both fields are computed from the collection's Path after the read rather than taken
        // from the JSON as is.
        operationCollection.ProjectRelativePath = project.ToRelPath(operationCollection.Path);
        operationCollection.DirectoryPath = operationCollection.GetDirectoryName();

        this.AfterLoad(operationCollection);

        return operationCollection;
    }

    public async Task Store(OperationCollection collection)
    {
        this.BeforeStore(collection);
        await _files.StoreAsJson(collection, ".krcol");
        // BeforeStore replaced the Operations list with normalized paths; converting back keeps
        // the caller's in-memory collection in OS-specific form after the write, matching what a
        // fresh Load would return.
        this.AfterLoad(collection);
    }

    public void Move(string oldPath, string newPath)
    {
        _files.Move(oldPath, newPath);
    }

    public void Delete(string path)
    {
        _files.DeleteFileIfExists(path);
    }

    public void Duplicate(string sourcePath, string targetPath)
    {
        _files.Copy(sourcePath, targetPath);
    }

    public IAsyncEnumerable<OperationCollection> LoadAll(IProject project)
    {
        return this.LoadAll(project.GetDirectoryName());
    }

    /// <remarks>Changes to this code should also be reflected in the <see cref="OperationDirectoryStorage"/>.<br/>
    /// This method exists because the JSON loading code referenced is in a lower level library.
    /// </remarks>
    internal async IAsyncEnumerable<OperationCollection> LoadAll(string dir)
    {
        // The search covers all subdirectories, so nested collections are yielded one at a time as
        // they are read.
        await foreach (OperationCollection operationCollection in
            _files.ReadAllJsonByExtension<OperationCollection>(dir, ".krcol", SearchOption.AllDirectories))
        {
            // Each collection is converted before it is yielded, so consumers such as
            // OperationDirectoryStorage.Load receive native separators.
            this.AfterLoad(operationCollection);

            yield return operationCollection;
        }
    }

    private void BeforeStore(OperationCollection operationCollection)
    {
        // ConvertAll builds a new list, so the collection's list is replaced rather than edited in
        // place; AfterLoad works the same way.
        operationCollection.Operations = operationCollection.Operations.ConvertAll(o => o.NormalizePathSeparators());
    }

    private void AfterLoad(OperationCollection operationCollection)
    {
        operationCollection.Operations = operationCollection.Operations.ConvertAll(PathUtils.ConvertToOsSpecificPathSeparators);
    }
}
