/*
 * Project file callbacks that, unlike IFileWatcher, flag whether the path is a directory, except
 * for changes.
 */
namespace Belvara.Data.Api.FileSystem;

public interface IProjectFilesWatcher
{
    Task FileCreated(string path, bool isDirectory);
    Task FileChanged(string path);
    Task FileMoved(string oldPath, string newPath, bool isDirectory);
    Task FileDeleted(string path, bool isDirectory);
}
