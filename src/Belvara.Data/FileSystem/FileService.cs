/*
 * Reads and writes project files through an injectable file-system abstraction, and wraps each of
 * its own writes, moves and deletes in a pause from the project file watcher. Every pause handle
 * is disposed when the method returns, so the pause lasts only for that operation. JSON storage
 * first makes sure the parent directory exists, then overwrites the file. JSON reads reject empty
 * files and stamp the absolute path back onto any IFileNode they produce. Bulk reads stream files
 * lazily, skip files that vanished or are inaccessible, and collect other load errors to raise
 * once the enumeration ends.
 */
using System.Runtime.CompilerServices;
using Belvara.Common.Utils;
using Belvara.Data.Api.Extensions;
using Belvara.Data.Api.FileSystem;
using Belvara.Data.Api.Models;
using Belvara.Data.Exceptions;
using Belvara.Data.FileSystem.FileWatcher;
using Belvara.Data.Utils;
using IFileSystem = System.IO.Abstractions.IFileSystem;
using JsonUtil = Belvara.Common.Utils.JsonUtil;

namespace Belvara.Data.FileSystem;

public class FileService : IFileService
{
  private const int FileStreamBufferSize = 4096;

  private readonly IProjectFileWatcherService _fileWatcherService;
  private readonly IFileSystem _fileSystem;

  public FileService(IProjectFileWatcherService fileWatcherService, IFileSystem fileSystem)
  {
    _fileWatcherService = fileWatcherService;
    _fileSystem = fileSystem;
  }

  /// <summary>
  /// Appends the extension when the path does not already end with it, and this changes node.Path
  /// on the caller's object. The ordinal check is case-sensitive, so "b" becomes "b.json", while
  /// "B.JSON" becomes "B.JSON.json".
  /// </summary>
  public Task StoreAsJson<T>(T node, string expectedExtension) where T : IFileNode
  {
    if (!node.Path.EndsWith(expectedExtension, StringComparison.Ordinal))
    {
      node.Path += expectedExtension;
    }

    return StoreAsJson(node);
  }

  public Task StoreAsJson(IFileNode node, string expectedExtension, Type? nodeType = null)
  {
    if (!node.Path.EndsWith(expectedExtension, StringComparison.Ordinal))
    {
      node.Path += expectedExtension;
    }

    // A null nodeType falls back to the runtime type, so all derived properties are serialized.
    nodeType ??= node.GetType();

    return StoreAsJson(node.Path, node, nodeType);
  }

  /// <summary>
  /// Serializes with the static type T rather than the runtime type of node.
  /// </summary>
  public Task StoreAsJson<T>(T node) where T : IFileNode
    => StoreAsJson(node.Path, node, typeof(T));

  public Task StoreAsJson(IFileNode node, Type t)
    => StoreAsJson(node.Path, node, t ?? node.GetType());

  /// <summary>
  /// The parent directory is created under its own pause, which is released before the file itself
  /// is paused. GetDirectoryName returns null for a root path, and creation is skipped in that
  /// case.
  /// </summary>
  public async Task StoreAsJson(string path, object data, Type? t = null)
  {
    var dir = _fileSystem.Path.GetDirectoryName(path);
    if (dir != null)
    {
      using (_fileWatcherService.PausePath(dir))
      {
        _fileSystem.Directory.CreateDirectory(dir);
      }
    }

    using var _ = _fileWatcherService.PausePath(path);
    // File.Create truncates an existing file, so a store always replaces the whole content.
    await using var file = _fileSystem.File.Create(path);
    await JsonUtil.Serialize(file, data, t);
  }

  /// <summary>
  /// concreteTypeProvider lets the deserializer choose a concrete subtype from a TBase value. An
  /// empty text throws EmptyFileException before any parsing is tried.
  /// </summary>
  public async Task<IFileNode> ReadJson<TBase>(string path, Func<TBase, Type> concreteTypeProvider)
  {
    var text = await _fileSystem.File.ReadAllTextAsync(path);
    if (text.Length == 0)
    {
      throw new EmptyFileException(path);
    }

    var fileNode = (IFileNode)JsonUtil.Deserialize(text, concreteTypeProvider)!;
    SetTransientFields(fileNode, path);
    return fileNode;
  }

  /// <summary>
  /// The empty check uses the stream length, so a zero-byte file throws EmptyFileException instead
  /// of a JSON parse error. Only results that implement IFileNode get their path set.
  /// </summary>
  public async Task<T> ReadJson<T>(string path)
  {
    await using var file = _fileSystem.File.OpenRead(path);
    if (file.Length == 0)
    {
      throw new EmptyFileException(path);
    }

    var fileNode = await JsonUtil.Deserialize<T>(file)!;
    if (fileNode is IFileNode fileNodeWithPath)
    {
      SetTransientFields(fileNodeWithPath, path);
    }
    return fileNode;
  }

  public async Task WriteText(string path, string text)
  {
    using var _ = _fileWatcherService.PausePath(path);
    await _fileSystem.File.WriteAllTextAsync(path, text);
  }

  /// <summary>
  /// The returned value is the length of the created file after the copy, which equals the number
  /// of bytes copied because the file starts out empty.
  /// </summary>
  public async Task<long> WriteStream(string path, Stream stream, CancellationToken cancellationToken)
  {
    var fileStream = _fileSystem.File.Create(path, FileStreamBufferSize, System.IO.FileOptions.Asynchronous);
    await using (fileStream)
    {
      await stream.CopyToAsync(fileStream, cancellationToken);
      return fileStream.Length;
    }
  }

  public Task<string> ReadText(string path) => _fileSystem.File.ReadAllTextAsync(path);

  public void Delete(IFileNode node) => Delete(node.Path);

  public void Delete(string path)
  {
    using var _ = _fileWatcherService.PausePath(path);
    _fileSystem.File.Delete(path);
  }

  /// <summary>
  /// A null path or a missing file is a no-op, so callers can pass an optional path without
  /// checking it first.
  /// </summary>
  public void DeleteFileIfExists(string? path)
  {
    if (path == null || !_fileSystem.File.Exists(path))
    {
      return;
    }

    Delete(path);
  }

  public void DeleteDirectoryIfExists(string? path)
  {
    if (path == null || !_fileSystem.Directory.Exists(path))
    {
      return;
    }

    using var _ = _fileWatcherService.PausePath(path);
    // recursive: true removes all contents, so a non-empty directory does not make the call fail.
    _fileSystem.Directory.Delete(path, recursive: true);
  }

  public void EnsureDirectory(string path)
  {
    using var _ = _fileWatcherService.PausePath(path);
    _fileSystem.Directory.CreateDirectory(path);
  }

  public bool Exists(string path) => _fileSystem.File.Exists(path);

  public bool DirectoryExists(string path) => _fileSystem.Directory.Exists(path);

  /// <summary>
  /// Keeps only the segments that are missing at the moment the result is enumerated, because Where
  /// is lazy.
  /// </summary>
  public IEnumerable<string> GetNonExistingDirectories(string path, string root)
    => PathUtils.GetDirectoryPathSegments(path, root).Where(pathSegment => !DirectoryExists(pathSegment));

  public IEnumerable<string> GetAllDirectories(string dir)
  {
    if (!_fileSystem.Directory.Exists(dir))
    {
      return Enumerable.Empty<string>();
    }

    return _fileSystem.Directory.EnumerateDirectories(dir, "*", System.IO.SearchOption.AllDirectories);
  }

  /// <summary>
  /// The extension is turned into a wildcard pattern, for example ".json" becomes "*.json".
  /// </summary>
  public IEnumerable<string> GetAllFilesByExtension(string dir, string ext,
    System.IO.SearchOption searchOption = System.IO.SearchOption.AllDirectories)
    => GetAllFilesByFileName(dir, $"*{ext}", searchOption);

  public IEnumerable<string> GetAllFilesByFileName(string dir, string fileNamePattern,
    System.IO.SearchOption searchOption = System.IO.SearchOption.AllDirectories)
  {
    // The directory is made absolute first, so the enumerated file paths are absolute too. A
    // missing directory yields an empty sequence instead of throwing.
    dir = _fileSystem.Path.GetFullPath(dir);
    if (!_fileSystem.Directory.Exists(dir))
    {
      return Enumerable.Empty<string>();
    }

    return _fileSystem.Directory.EnumerateFiles(dir, fileNamePattern, searchOption);
  }

  public IAsyncEnumerable<T> ReadAllJsonByExtension<T>(string dir, string ext,
    System.IO.SearchOption searchOption = System.IO.SearchOption.AllDirectories) where T : IFileNode
    => ReadAllJsonByFileName<T>(dir, $"*{ext}", _ => true, searchOption);

  /// <summary>
  /// Files rejected by filter are never opened. A FileNotFoundException or
  /// UnauthorizedAccessException skips the file silently. Any other failure is wrapped with its
  /// path in a LoadOperationException and held back, so the remaining files still load.
  /// </summary>
  public async IAsyncEnumerable<T> ReadAllJsonByFileName<T>(string dir, string fileNamePattern,
    Predicate<string> filter,
    System.IO.SearchOption searchOption = System.IO.SearchOption.AllDirectories) where T : IFileNode
  {
    var enumerator = GetAllFilesByFileName(dir, fileNamePattern, searchOption)
      .GetEnumerator();
    var exceptionHandler = new MultiExceptionUtil();
    try
    {
      while (enumerator.MoveNext())
      {
        var path = enumerator.Current;
        if (!filter(path))
        {
          continue;
        }

        T item;
        try
        {
          item = await ReadJson<T>(path);
        }
        catch (Exception ex) when (ex is System.IO.FileNotFoundException or UnauthorizedAccessException)
        {
          // File was deleted or is inaccessible, so we just ignore it
          continue;
        }
        catch (Exception ex)
        {
          exceptionHandler.AddException(new LoadOperationException(ex, path));
          continue;
        }

        yield return item;
      }
    }
    finally
    {
      enumerator?.Dispose();
    }

    // The collected errors are passed on only after the enumeration has run to its end. If the
    // consumer stops iterating early, this line is never reached.
    exceptionHandler.ThrowIfNeeded();
  }

  public void MoveDirectory(string oldPath, string newPath)
  {
    // Both the source and the destination are paused, because a move produces events at both
    // locations.
    using var oldPause = _fileWatcherService.PausePath(oldPath);
    using var newPause = _fileWatcherService.PausePath(newPath);

    _fileSystem.Directory.Move(oldPath, newPath);
  }

  public void Move(string oldPath, string newPath)
  {
    using var oldPause = _fileWatcherService.PausePath(oldPath);
    using var newPause = _fileWatcherService.PausePath(newPath);

    _fileSystem.File.Move(oldPath, newPath);
  }

  /// <summary>
  /// Copies the files first and then recurses into each subdirectory, placing it under the same
  /// name in the target. Each level creates its target directory before copying into it.
  /// </summary>
  public void CopyDirectory(string sourcePath, string targetPath)
  {
    EnsureDirectory(targetPath);

    var directory = _fileSystem.DirectoryInfo.New(sourcePath);
    foreach (var file in directory.GetFiles())
    {
      var targetFilePath = System.IO.Path.Combine(targetPath, file.Name);
      Copy(file.FullName, targetFilePath);
    }

    foreach (var subDir in directory.GetDirectories())
    {
      var targetSubDir = System.IO.Path.Combine(targetPath, subDir.Name);
      CopyDirectory(subDir.FullName, targetSubDir);
    }
  }

  public void Copy(string sourcePath, string targetPath)
  {
    using var pause = _fileWatcherService.PausePath(targetPath);

    // File.Copy without an overwrite flag throws if the target file already exists.
    _fileSystem.File.Copy(sourcePath, targetPath);
  }

  /// <summary>
  /// Stores the absolute form of the path on the node, so relative and absolute reads of the same
  /// file give the same Path.
  /// </summary>
  private void SetTransientFields(IFileNode item, string path)
    => item.SetPath(_fileSystem.Path.GetFullPath(path));
}
