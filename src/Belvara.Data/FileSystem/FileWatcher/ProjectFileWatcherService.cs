/*
 * Watches a project directory with two file system watchers, one for directory names and one for
 * files. Their handlers push FileEvent items into an unbounded channel, and a FileEventProcessor
 * reads that channel and forwards the events to the registered IProjectFilesWatcher listeners.
 * Events flow only after Watch has been called, and Watch starts the processor on a thread-pool
 * task only once both watchers are enabled. PausePath suppresses processing for a path until the
 * returned handle is disposed. Watcher errors and startup failures go to the IExceptionHandler and
 * are not thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Threading.Channels;
using Belvara.Common;
using Belvara.Data.Api.Extensions;
using Belvara.Data.Api.FileSystem;
using Belvara.Data.Api.Models;
using Belvara.Data.Exceptions;
using Belvara.Data.Models;

namespace Belvara.Data.FileSystem.FileWatcher;

public sealed class ProjectFileWatcherService : IProjectFileWatcherService, IDisposable
{
    private readonly IFileSystem _fileSystem;
    private readonly IExceptionHandler _exceptionHandler;

    private readonly Channel<FileEvent> _eventsChannel;
    private readonly FileEventProcessor _eventProcessor;

    private IFileSystemWatcher? _directoryWatcher;
    private IFileSystemWatcher? _fileWatcher;

    public ProjectFileWatcherService(
        IFileSystem fileSystem,
        IEnumerable<IProjectFilesWatcher> listeners,
        IExceptionHandler exceptionHandler)
    {
        _fileSystem = fileSystem;
        _exceptionHandler = exceptionHandler;

        // Unbounded, so the watcher handlers' writes are not held back by a slow reader.
        _eventsChannel = Channel.CreateUnbounded<FileEvent>();
        _eventProcessor = new FileEventProcessor(fileSystem, listeners, _eventsChannel.Reader, exceptionHandler);
    }

    public void Dispose()
    {
        _directoryWatcher?.Dispose();
        _fileWatcher?.Dispose();

        // Completing the writer tells the reader that no more events will arrive, before the
        // processor itself is disposed.
        _eventsChannel.Writer.TryComplete();
        _eventProcessor.Dispose();
    }

    public void Watch(IProject proj)
    {
        var dirHandler = new ProjectFileWatcherEventHandler(true, _eventsChannel.Writer);

        _directoryWatcher = _fileSystem.FileSystemWatcher.New(proj.GetDirectoryName());
        _directoryWatcher.IncludeSubdirectories = true;
        // Only directory name changes are reported here; file changes come from the second
        // watcher.
        _directoryWatcher.NotifyFilter = NotifyFilters.DirectoryName;
        _directoryWatcher.Renamed += dirHandler.OnRenamed;
        _directoryWatcher.Created += dirHandler.OnCreated;
        _directoryWatcher.Deleted += dirHandler.OnDeleted;
        _directoryWatcher.Error += OnWatcherError;

        try
        {
            _directoryWatcher.EnableRaisingEvents = true;
        }
        catch (Exception ex)
        {
            // If this fails, Watch returns early and the file watcher and processor are never
            // started.
            HandleException(ex);
            return;
        }

        var fileHandler = new ProjectFileWatcherEventHandler(false, _eventsChannel.Writer);

        _fileWatcher = _fileSystem.FileSystemWatcher.New(proj.GetDirectoryName());
        _fileWatcher.IncludeSubdirectories = true;
        _fileWatcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastWrite;
        _fileWatcher.Filter = "*.*";
        _fileWatcher.Changed += fileHandler.OnChanged;
        _fileWatcher.Renamed += fileHandler.OnRenamed;
        _fileWatcher.Created += fileHandler.OnCreated;
        _fileWatcher.Deleted += fileHandler.OnDeleted;
        _fileWatcher.Error += OnWatcherError;

        try
        {
            _fileWatcher.EnableRaisingEvents = true;
        }
        catch (Exception ex)
        {
            HandleException(ex);
            // Turns the directory watcher back off, so no watcher is left running after a partial
            // start.
            _directoryWatcher.EnableRaisingEvents = false;
            return;
        }

        // The task is not awaited, so Watch returns at once while the processor keeps running.
        _ = System.Threading.Tasks.Task.Run(_eventProcessor.Start).ConfigureAwait(false);
    }

    public IDisposable PausePath(string path)
    {
        _eventProcessor.PausePath(path);
        // Disposing the wrapper unpauses the same path that was paused.
        return new DisposableWrapper(() => _eventProcessor.UnpausePath(path));
    }

    private void OnWatcherError(object sender, ErrorEventArgs e)
    {
        HandleException(e.GetException());
    }

    private void HandleException(Exception? ex)
    {
        _exceptionHandler.HandleException(ex);
    }
}
