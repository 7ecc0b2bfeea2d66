/*
 * Watches a project's directory; PausePath returns a handle that relates to suspending events for
 * one path.
 */
using System;
using Belvara.Data.Api.Models;

namespace Belvara.Data.FileSystem.FileWatcher;

public interface IProjectFileWatcherService
{
    void Watch(IProject proj);
    IDisposable PausePath(string path);
}
