/*
 * Defines file access for IFileNode values. It covers storing nodes as JSON and reading JSON back,
 * listing directories and files by extension or name pattern, and writing raw text and streams. It
 * also covers delete, move, copy and existence checks. The store overloads take an expected
 * extension, a Type, or both.
 */
using Belvara.Data.Api.Models;
using System.Runtime.CompilerServices;

namespace Belvara.Data.Api.FileSystem;

public interface IFileService
{
    Task StoreAsJson<T>(T node, string expectedExtension) where T : IFileNode;
    Task StoreAsJson(IFileNode node, string expectedExtension, Type? nodeType = null);

    Task StoreAsJson<T>(T node) where T : IFileNode;
    Task StoreAsJson(IFileNode node, Type t);
    /// <summary>
    /// concreteTypeProvider maps a TBase to a Type, and the result is typed only as IFileNode.
    /// </summary>
    Task<IFileNode> ReadJson<TBase>(string path, Func<TBase, Type> concreteTypeProvider);
    Task<T> ReadJson<T>(string path);

    IEnumerable<string> GetAllDirectories(string dir);
    IEnumerable<string> GetAllFilesByExtension(string dir, string ext, SearchOption searchOption = SearchOption.AllDirectories);
    IAsyncEnumerable<T> ReadAllJsonByExtension<T>(string dir, string ext, SearchOption searchOption = SearchOption.AllDirectories) where T : IFileNode;
    IAsyncEnumerable<T> ReadAllJsonByFileName<T>(string dir, string fileNamePattern, Predicate<string> filter, SearchOption searchOption = SearchOption.AllDirectories) where T : IFileNode;

    Task<string> ReadText(string path);
    Task WriteText(string path, string text);
    Task<long> WriteStream(string path, Stream stream, CancellationToken cancellationToken);

    /// <summary>
    /// Delete takes a node or a path, while the IfExists variants handle files and directories
    /// separately.
    /// </summary>
    void Delete(IFileNode node);
    void Delete(string path);
    void DeleteFileIfExists(string path);
    void DeleteDirectoryIfExists(string path);

    void EnsureDirectory(string path);

    bool Exists(string path);
    bool DirectoryExists(string path);
    IEnumerable<string> GetNonExistingDirectories(string path, string root);

    void MoveDirectory(string oldPath, string newPath);
    void Move(string oldPath, string newPath);

    void CopyDirectory(string sourcePath, string targetPath);
    void Copy(string sourcePath, string targetPath);
}
