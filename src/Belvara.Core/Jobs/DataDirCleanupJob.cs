/*
 * Keeps the data directory within size limits, treating each of its subdirectories as one
 * project's data. Within a project, any file over the per-file limit is deleted; then the least
 * recently accessed files are deleted until the project fits its quota. A project directory left
 * with no files is removed entirely. The files that remain across all projects are then trimmed,
 * oldest access first, to the global quota. All work is synchronous, and the method returns an
 * already completed task.
 */
using System.IO.Abstractions;
using Belvara.Data.Api.FileSystem;
using Microsoft.Extensions.Logging;

namespace Belvara.Core.Jobs;

public class DataDirCleanupJob : IBackgroundJob
{
    private const long MaxGlobalDataDirSize = 2147483648; // 2GB

    private const int MaxProjectDataDirSize = 524288000; // 500MB

    private const int MaxDataFileSize = 262144000; // 250MB

    private readonly IFileSystem _fileSystem;
    private readonly IPathProvider _pathProvider;
    private readonly ILogger<DataDirCleanupJob> _logger;

    public DataDirCleanupJob(IFileSystem fileSystem, IPathProvider pathProvider, ILogger<DataDirCleanupJob> logger)
    {
        _fileSystem = fileSystem;
        _pathProvider = pathProvider;
        _logger = logger;
    }

    public Task Run(CancellationToken ct)
    {
        var dataDir = GetDataDir();
        if (dataDir is null)
        {
            return Task.CompletedTask;
        }

        var allFiles = new List<IFileInfo>();
        var currentSize = 0L;
        foreach (var projectDataDir in dataDir.EnumerateDirectories())
        {
            // The returned list and size exclude files deleted for being oversized or over the
            // project quota.
            var (files, projectDataDirSize) = GetAndCleanUpProjectDataFiles(projectDataDir, ct);

            // Cancellation ends the whole run here, before the global quota pass.
            if (ct.IsCancellationRequested)
            {
                return Task.CompletedTask;
            }

            // This means we deleted all *remaining* data files because they were too big
            if (files.Count == 0)
            {
                // Also reached for a project directory that had no files at all; the recursive
                // delete removes its empty subdirectories too.
                projectDataDir.Delete(true);
                continue;
            }

            currentSize += projectDataDirSize;
            allFiles.AddRange(files);
        }

        DeleteFilesUntilQuotaMet(allFiles, currentSize, MaxGlobalDataDirSize, ct);

        return Task.CompletedTask;
    }

    private IDirectoryInfo? GetDataDir()
    {
        var dataDirPath = _pathProvider.DataDir;
        IDirectoryInfo dataDir;
        try
        {
            dataDir = _fileSystem.DirectoryInfo.New(dataDirPath);
        }
        catch (Exception e)
        {
            _logger.LogWarning(e, "Failed to clean up data files in {Path}", dataDirPath);
            return null;
        }

        if (!dataDir.Exists)
        {
            _logger.LogInformation("Data dir {Path} does not exist, no need to clean it up", dataDirPath);
            return null;
        }

        return dataDir;
    }

    private (List<IFileInfo> Files, long DataDirSize) GetAndCleanUpProjectDataFiles(IDirectoryInfo projectDataDir, CancellationToken ct)
    {
        var currentSize = 0L;
        var files = new List<IFileInfo>();
        // Enumerates recursively, so files in nested subdirectories count toward the project's
        // size.
        foreach (var file in projectDataDir.EnumerateFiles("*", SearchOption.AllDirectories))
        {
            if (ct.IsCancellationRequested)
            {
                return (files, currentSize);
            }

            // Delete huge files
            if (file.Length > MaxDataFileSize)
            {
                file.Delete();
                _logger.LogDebug("Deleted {File} because the file size is too large", file.FullName);
                continue;
            }

            currentSize += file.Length;
            files.Add(file);
        }

        // Force timely cleanup of oldest files, so we don't exceed the quota for this project
        currentSize = DeleteFilesUntilQuotaMet(files, currentSize, MaxProjectDataDirSize, ct);

        return (files, currentSize);
    }

    private long DeleteFilesUntilQuotaMet(List<IFileInfo> files, long currentSize, long maxSize, CancellationToken ct)
    {
        if (currentSize <= maxSize)
        {
            return currentSize;
        }

        // Orders files oldest access first, and the TakeWhile subtracts each taken file's length
        // until the size fits. For example, with 300, 200 and 100 MB files, oldest first, and a
        // 500 MB limit, only the 300 MB file is taken, leaving 300. ToList fixes the selection
        // before deleting, so removing from files does not disturb the enumeration.
        foreach (var file in files
                     .OrderBy(f => f.LastAccessTime)
                     .TakeWhile(f =>
                     {
                         if (currentSize <= maxSize)
                         {
                             return false;
                         }

                         currentSize -= f.Length;
                         return true;
                     })
                     .ToList())
        {
            if (ct.IsCancellationRequested)
            {
                break;
            }

            file.Delete();
            // Removing the file from the caller's list keeps deleted files out of the later global
            // pass.
            files.Remove(file);
        }

        return currentSize;
    }
}
