/*
 * Async callbacks for creating, changing, moving and deleting files by path.
 */
namespace Belvara.Data.Api.FileSystem;

public interface IFileWatcher
{
    Task FileCreated(string path);
    Task FileChanged(string path);
    Task FileMoved(string oldPath, string newPath);
    Task FileDeleted(string path);
}
