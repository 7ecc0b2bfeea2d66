/*
 * Builds an in-memory tree of OperationDirectory nodes for a project folder, and performs
 * directory-level file operations on disk. Load fills one root in three passes. First it creates a
 * node for each non-ignored subdirectory, in sorted order. Then it places each .krop operation and
 * each .krcol collection under the node for its containing directory. GetOrAddDirectory is shared
 * by all three passes, so nodes are created on demand and reused by name. CreateMissingDirectories
 * creates folders on disk inside the project and returns new nodes for them.
 */
using Belvara.Common.Utils;
using Belvara.Data.Api.Extensions;
using Belvara.Data.Api.FileSystem;
using Belvara.Data.Api.Models;
using Belvara.Data.Models;
using Belvara.Data.Utils;

namespace Belvara.Data;

public class OperationDirectoryStorage
{
    private readonly IFileService _files;
    private readonly OperationCollectionStorage _operationCollectionStorage;

    public OperationDirectoryStorage(IFileService files, OperationCollectionStorage operationCollectionStorage)
    {
        _files = files;
        _operationCollectionStorage = operationCollectionStorage;
    }

    public async Task<OperationDirectory> Load(IProject project, string? path = null)
    {
        // Without an explicit path, the tree is rooted at the project's directory.
        path ??= project.GetDirectoryName();

        OperationDirectory rootDir = new(path, project.ToRelPath(path));

        // Visiting the directories in sorted order fixes the order in which child nodes are added
        // to their parents.
        foreach (string absDirPath in _files.GetAllDirectories(rootDir.Path).OrderBy(d => d))
        {
            // The ignore check applies only to this pass; the later passes call GetOrAddDirectory
            // for whatever directory holds an operation or collection.
            if (BelvaraIgnoreUtil.ShouldIgnore(absDirPath)) continue;

            _ = this.GetOrAddDirectory(project, rootDir, absDirPath);
        }

        await foreach (Operation operation in _files
            .ReadAllJsonByExtension<Operation>(rootDir.Path, ".krop", SearchOption.AllDirectories))
        {
            // Each operation's project-relative path is set before it is placed in the tree.
            operation.ProjectRelativePath = project.ToRelPath(operation.Path);
            this.AddToDirectory(project, rootDir, operation);
        }

        // Collections come through OperationCollectionStorage.LoadAll, which has already converted
        // their operation paths to OS separators.
        await foreach (OperationCollection collection in _operationCollectionStorage.LoadAll(rootDir.Path))
        {
            this.AddToDirectory(project, rootDir, collection);
        }

        return rootDir;
    }

    private OperationDirectory GetOrAddDirectory(IProject project, OperationDirectory rootDir, string path)
    {
        // Walks down from the root one segment name at a time, creating any missing child on the
        // way; for segments "a" then "b" the result is the node rootDir/a/b, with both nodes added
        // if absent. With no segments, rootDir itself is returned.
        IEnumerable<string> directoryPathSegments = PathUtils.GetDirectoryPathSegmentNames(path, rootDir.Path);

        OperationDirectory currentDir = rootDir;

        foreach (string folderName in directoryPathSegments)
        {
            OperationDirectory? nextDir = currentDir.DirectoryByName(folderName);
            if (nextDir == null)
            {
                // Child paths are built from the parent's path, so every created node's Path stays
                // under rootDir.Path.
                string childDirPath = Path.Join(currentDir.Path, folderName);
                nextDir = new(childDirPath, project.ToRelPath(childDirPath));
                currentDir.Add(nextDir);
            }

            currentDir = nextDir;
        }

        return currentDir;
    }

    public void DeleteOperationDirectory(string path)
    {
        _files.DeleteDirectoryIfExists(path);
    }

    public void MoveOperationDirectory(string oldPath, string newPath)
    {
        _files.MoveDirectory(oldPath, newPath);
    }

    public IReadOnlyCollection<OperationDirectory> CreateMissingDirectories(IProject project, string directoryPath)
    {
        directoryPath = project.ToAbsPath(directoryPath);
        string projectDirectory = project.GetDirectoryName();

        // An ordinal prefix check on the absolute path rejects a target outside the project
        // directory before any folder is created.
        if (!directoryPath.StartsWith(projectDirectory, StringComparison.Ordinal))
        {
            throw new InvalidOperationException("cannot create directories outside the project directory");
        }

        // ToList forces the Select to run now, so each missing directory is created on disk here
        // rather than later, when the caller enumerates the result.
        return _files.GetNonExistingDirectories(directoryPath, projectDirectory)
            .Select(missingDirectory => this.CreateOperationDirectory(project, missingDirectory))
            .ToList();
    }

    public void DuplicateOperationDirectory(string sourcePath, string targetPath)
    {
        _files.CopyDirectory(sourcePath, targetPath);
    }

    private OperationDirectory CreateOperationDirectory(IProject project, string path)
    {
        _files.EnsureDirectory(path);

        return new(path, project.ToRelPath(path));
    }

    private void AddToDirectory(IProject project, OperationDirectory rootDir, Operation operation)
    {
        string opDir = operation.GetDirectoryName();

        // The directory is looked up or created in the tree, so an operation deeper than any
        // directory seen in the first pass still gets its full chain of nodes.
        OperationDirectory dirNode = this.GetOrAddDirectory(project, rootDir, opDir);
        dirNode.Add(operation);
    }

    private void AddToDirectory(IProject project, OperationDirectory rootDir, OperationCollection operationCollection)
    {
        string opDir = operationCollection.GetDirectoryName();

        // Collections are placed the same way as operations, under the node for their own
        // containing directory.
        OperationDirectory dirNode = this.GetOrAddDirectory(project, rootDir, opDir);
        dirNode.Add(operationCollection);
    }
}
