/*
 * Turns edits of the currently loaded operation's script file into operation-changed events. It
 * remembers the last operation whose details were loaded. When a changed file has the .js
 * extension and its path equals that operation's script source resolved to an absolute path, it
 * raises OnOperationChanged for that operation. Notifications of creation, moves and deletes are
 * ignored.
 */
using Belvara.Core.Operations;
using Belvara.Data.Api.FileSystem;
using Belvara.Data.Api.Models;
using Belvara.Data.Api.Extensions;
using Path = System.IO.Path;

namespace Belvara.Core.Scripting;

/// <summary>
/// Observes changes to the scripts of an operation.
/// </summary>
public sealed class OperationScriptWatcher : IProjectFilesWatcher
{
    private readonly OperationEvents _events;
    private IOperationWithDetail? _watchedOperation;

    public OperationScriptWatcher(OperationEvents events)
    {
        _events = events;
        // Subscribed here and removed in Dispose, so the event keeps this watcher alive until it
        // is disposed.
        _events.OperationWithDetailsLoaded += OnOperationWithDetailsLoaded;
    }

    public void Dispose()
    {
        _events.OperationWithDetailsLoaded -= OnOperationWithDetailsLoaded;
    }

    public Task FileCreated(string path, bool isDirectory)
    {
        return Task.CompletedTask;
    }

    public Task FileChanged(string path)
    {
        // The extension check is ordinal and case-sensitive, so a file ending in .JS does not
        // match.
        if (_watchedOperation == null || !".js".Equals(Path.GetExtension(path), StringComparison.Ordinal))
        {
            return Task.CompletedTask; // No operation being watched or not a js file
        }

        if (_watchedOperation.Script?.Src == null || !_watchedOperation.ToAbsPath(_watchedOperation.Script.Src).Equals(path, StringComparison.Ordinal))
        {
            return Task.CompletedTask; // Script not watched
        }

        _events.OnOperationChanged(_watchedOperation, true);
        return Task.CompletedTask;
    }

    public Task FileMoved(string oldPath, string newPath, bool isDirectory)
    {
        return Task.CompletedTask;
    }

    public Task FileDeleted(string path, bool isDirectory)
    {
        return Task.CompletedTask;
    }

    private void OnOperationWithDetailsLoaded(object? sender, DataEventArgs<IOperationWithDetail> e)
    {
        // Each load replaces the watched operation, so only the most recent one is tracked.
        _watchedOperation = e.Data;
    }
}
