/*
 * Carries one change from the watcher handlers to the processor; OldPath is set only for renames.
 */
namespace Belvara.Data.FileSystem.FileWatcher;

public class FileEvent
{
  public string Path { get; init; } = string.Empty;
  public string? OldPath { get; init; }
  public bool? IsDirectory { get; init; }
  public WatcherChangeTypes Type { get; init; }
}
