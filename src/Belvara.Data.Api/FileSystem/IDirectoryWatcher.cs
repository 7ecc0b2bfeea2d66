/*
 * Async callbacks for creating, moving and deleting directories, given as path strings.
 */
namespace Belvara.Data.Api.FileSystem;

public interface IDirectoryWatcher
{
    Task DirectoryCreated(string path);
    Task DirectoryMoved(string oldPath, string newPath);
    Task DirectoryDeleted(string path);
}
