/*
 * Turns watcher callbacks into FileEvent records and writes them to a channel for the processor.
 * Each instance is fixed to either files or directories by _isDirectory, which is copied into the
 * created, renamed and deleted events. Changed events leave IsDirectory unset. The result of
 * TryWrite is ignored, so an event the channel refuses is dropped and not retried.
 */
using System.Threading.Channels;

namespace Belvara.Data.FileSystem.FileWatcher;

internal class ProjectFileWatcherEventHandler
{
  private readonly bool _isDirectory;
  private readonly ChannelWriter<FileEvent> _eventsChannelWriter;

  public ProjectFileWatcherEventHandler(bool isDirectory, ChannelWriter<FileEvent> eventsChannelWriter)
  {
    _isDirectory = isDirectory;
    _eventsChannelWriter = eventsChannelWriter;
  }

  internal void OnChanged(object? _, FileSystemEventArgs e)
  {
    var fileEvent = new FileEvent
    {
      Path = e.FullPath,
      Type = WatcherChangeTypes.Changed
    };
    _eventsChannelWriter.TryWrite(fileEvent);
  }

  internal void OnRenamed(object? _, RenamedEventArgs e)
  {
    var fileEvent = new FileEvent
    {
      Path = e.FullPath,
      OldPath = e.OldFullPath,
      Type = WatcherChangeTypes.Renamed,
      IsDirectory = _isDirectory
    };
    _eventsChannelWriter.TryWrite(fileEvent);
  }

  internal void OnCreated(object? _, FileSystemEventArgs e)
  {
    var fileEvent = new FileEvent
    {
      Path = e.FullPath,
      Type = WatcherChangeTypes.Created,
      IsDirectory = _isDirectory
    };
    _eventsChannelWriter.TryWrite(fileEvent);
  }

  internal void OnDeleted(object? _, FileSystemEventArgs e)
  {
    var fileEvent = new FileEvent
    {
      Path = e.FullPath,
      Type = WatcherChangeTypes.Deleted,
      IsDirectory = _isDirectory
    };
    _eventsChannelWriter.TryWrite(fileEvent);
  }
}
