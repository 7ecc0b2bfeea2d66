/*
 * Reads raw file events from a channel, drops events for paused or ignored paths, and queues the
 * rest. Each queued event restarts a one-shot timer, so the listeners run only once events have
 * been quiet for 250 ms. Each event is handed to every listener in turn, and listener failures go
 * to the exception handler. Pauses are counted per absolute path, and each unpause is applied only
 * after a one-second delay, so events that arrive late for the program's own writes are still
 * suppressed.
 */
using System.Collections.Concurrent;
using System.Threading.Channels;
using Belvara.Data.Api.FileSystem;
using Belvara.Data.Exceptions;
using Belvara.Data.Utils;
using IFileSystem = System.IO.Abstractions.IFileSystem;

namespace Belvara.Data.FileSystem.FileWatcher;

internal sealed class FileEventProcessor : IDisposable
{
  private static readonly TimeSpan PausedPathTimeout = TimeSpan.FromSeconds(1);
  private static readonly TimeSpan EventDebounceTime = TimeSpan.FromMilliseconds(250);

  private readonly ConcurrentDictionary<string, int> _pausedPaths = new();
  private readonly ConcurrentQueue<FileEvent> _fileEvents = new();

  private readonly IFileSystem _fileSystem;
  private readonly IEnumerable<IProjectFilesWatcher> _listeners;
  private readonly ChannelReader<FileEvent> _fileEventsReader;
  private readonly IExceptionHandler _exceptionHandler;
  private readonly Timer _processEventsTimer;

  private bool _disposed;

  internal FileEventProcessor(IFileSystem fileSystem, IEnumerable<IProjectFilesWatcher> listeners,
    ChannelReader<FileEvent> fileEventsReader,
    IExceptionHandler exceptionHandler)
  {
    _fileSystem = fileSystem;
    _listeners = listeners;
    _fileEventsReader = fileEventsReader;
    _exceptionHandler = exceptionHandler;

    // Infinite due time and period keep the timer idle until Start schedules it.
    _processEventsTimer = new Timer(callback: _ => ProcessEvents(),
      state: null,
      dueTime: Timeout.InfiniteTimeSpan,
      period: Timeout.InfiniteTimeSpan);
  }

  public void Dispose()
  {
    _disposed = true;
    _processEventsTimer.Dispose();
  }

  /// <summary>
  /// Runs until the channel completes or until an event arrives after Dispose.
  /// </summary>
  internal async Task Start()
  {
    await foreach (var fileEvent in _fileEventsReader.ReadAllAsync())
    {
      if (_disposed)
      {
        return;
      }

      if (IsPathPaused(fileEvent.Path) || BelvaraIgnoreUtil.ShouldIgnore(fileEvent.Path))
      {
        continue;
      }

      _fileEvents.Enqueue(fileEvent);
      _processEventsTimer.Change(dueTime: EventDebounceTime, period: Timeout.InfiniteTimeSpan);
    }
  }

  internal void PausePath(string path)
  {
    path = _fileSystem.Path.GetFullPath(path);
    // Counting lets overlapping pauses nest, so the path stays paused until every pause has been
    // undone.
    _pausedPaths.AddOrUpdate(path, 1, (_, i) => i + 1);
  }

  internal void UnpausePath(string path) => Task.Run(async () =>
  {
    await Task.Delay(PausedPathTimeout);
    // AddOrUpdate inserts 0 for an unknown path and decrements a known one. The conditional
    // TryRemove then deletes the entry only while its value is still 0, so a pause added in the
    // meantime survives. For example, a count of 2 becomes 1 and is kept, and the next unpause
    // brings it to 0 and removes it.
    _pausedPaths.AddOrUpdate(path, 0, (_, i) => i - 1);
    _pausedPaths.TryRemove(new KeyValuePair<string, int>(path, 0));
  });

  private async void ProcessEvents()
  {
    if (_disposed)
    {
      return;
    }

    // Only the events present at the start are processed; events queued during the run wait for
    // the next timer tick.
    var eventsToProcess = _fileEvents.Count;

    for (var i = 0; i < eventsToProcess; i++)
    {
      if (!_fileEvents.TryDequeue(out var fileEvent))
      {
        break;
      }

      await ProcessEvent(fileEvent);
    }
  }

  private async Task ProcessEvent(FileEvent ev)
  {
    foreach (var listener in _listeners)
    {
      try
      {
        // Changed events carry no IsDirectory, and their branch is the only one that does not read
        // it. Change types not listed complete without notifying anyone.
        await (ev.Type switch
        {
          WatcherChangeTypes.Created => listener.FileCreated(ev.Path, ev.IsDirectory!.Value),
          WatcherChangeTypes.Changed => listener.FileChanged(ev.Path),
          WatcherChangeTypes.Renamed => listener.FileMoved(ev.OldPath!, ev.Path, ev.IsDirectory!.Value),
          WatcherChangeTypes.Deleted => listener.FileDeleted(ev.Path, ev.IsDirectory!.Value),
          _ => Task.CompletedTask
        });
      }
      catch (Exception ex)
      {
        _exceptionHandler.HandleException(ex);
      }
    }
  }

  private bool IsPathPaused(string path) => _pausedPaths.GetValueOrDefault(path, 0) != 0;
}
