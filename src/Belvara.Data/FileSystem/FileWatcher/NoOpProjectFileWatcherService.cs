/*
 * Watcher service whose Watch does nothing and whose PausePath returns the shared
 * NoOpDisposable.Instance.
 */
using Belvara.Common;
using Belvara.Data.Api.Models;

namespace Belvara.Data.FileSystem.FileWatcher;

public class NoOpProjectFileWatcherService : IProjectFileWatcherService
{
  public void Watch(IProject proj)
  {
  }

  public IDisposable PausePath(string path) => NoOpDisposable.Instance;
}
