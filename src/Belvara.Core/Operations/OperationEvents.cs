/*
 * Holds the events for operations, operation directories and collections. Each On method raises
 * one event, wrapping its payload in DataEventArgs with an external flag. Services pass true from
 * file-system watcher callbacks and leave it false for changes they make themselves. With no
 * subscribers the null-conditional call does nothing. Otherwise handlers run synchronously on the
 * caller's thread, so a throwing handler stops the remaining handlers and surfaces in the service
 * method that raised it, after that method's storage work is done.
 */
using Belvara.Core.Api.Operations;
using Belvara.Data.Api.Models;
using Belvara.Data.Models;

namespace Belvara.Core.Operations;

public class OperationEvents : IOperationEvents
{
    public event EventHandler<DataEventArgs<IOperation>> OperationChanged;

    public event EventHandler<DataEventArgs<IOperation>> OperationCreated;

    public event EventHandler<DataEventArgs<IOperationWithDetail>> OperationWithDetailsLoaded;

    /// <summary>
    /// The services raise each StartDeleting event before the storage delete and the matching
    /// Deleted event after it; on a failed delete only StartDeleting has fired.
    /// </summary>
    public event EventHandler<DataEventArgs<string>> OperationStartDeleting;

    public event EventHandler<DataEventArgs<string>> OperationDeleted;

    public event EventHandler<DataEventArgs<MoveInformation>> OperationMoved;

    public event EventHandler<DataEventArgs<OperationDirectory>> OperationDirectoryCreated;

    public event EventHandler<DataEventArgs<string>> OperationDirectoryStartDeleting;

    public event EventHandler<DataEventArgs<string>> OperationDirectoryDeleted;

    public event EventHandler<DataEventArgs<MoveInformation>> OperationDirectoryMoved;

    public event EventHandler<DataEventArgs<MoveInformation>> OperationCollectionMoved;

    public event EventHandler<DataEventArgs<OperationCollection>> OperationCollectionCreated;

    public event EventHandler<DataEventArgs<string>> OperationCollectionStartDeleting;

    public event EventHandler<DataEventArgs<string>> OperationCollectionDeleted;

    public event EventHandler<DataEventArgs<OperationCollection>> OperationCollectionChanged;

    /// <summary>
    /// Public, and like OnOperationCreated it has no default for external, so callers must state
    /// where the change came from.
    /// </summary>
    public void OnOperationChanged(IOperation op, bool external) => OperationChanged?.Invoke(this, new DataEventArgs<IOperation>(op, external));

    internal void OnOperationCreated(IOperation op, bool external) => OperationCreated?.Invoke(this, new DataEventArgs<IOperation>(op, external));

    /// <summary>
    /// Loading details is never reported as external; the flag is fixed to false.
    /// </summary>
    internal void OnOperationWithDetailsLoaded(IOperationWithDetail op) => OperationWithDetailsLoaded?.Invoke(this, new DataEventArgs<IOperationWithDetail>(op, false));

    internal void OnOperationStartDeleting(string path, bool external = false) => OperationStartDeleting?.Invoke(this, new DataEventArgs<string>(path, external));

    internal void OnOperationDeleted(string path, bool external = false) => OperationDeleted?.Invoke(this, new DataEventArgs<string>(path, external));

    internal void OnOperationMoved(MoveInformation moveInformation, bool external = false) => OperationMoved?.Invoke(this, new DataEventArgs<MoveInformation>(moveInformation, external));

    internal void OnOperationDirectoryCreated(OperationDirectory opDir, bool external = false) => OperationDirectoryCreated?.Invoke(this, new DataEventArgs<OperationDirectory>(opDir, external));

    internal void OnOperationDirectoryStartDeleting(string path, bool external = false) => OperationDirectoryStartDeleting?.Invoke(this, new DataEventArgs<string>(path, external));

    internal void OnOperationDirectoryDeleted(string path, bool external = false) => OperationDirectoryDeleted?.Invoke(this, new DataEventArgs<string>(path, external));

    internal void OnOperationDirectoryMoved(MoveInformation moveInformation, bool external = false) => OperationDirectoryMoved?.Invoke(this, new DataEventArgs<MoveInformation>(moveInformation, external));

    internal void OnOperationCollectionMoved(MoveInformation moveInformation, bool external = false) => OperationCollectionMoved?.Invoke(this, new DataEventArgs<MoveInformation>(moveInformation, external));

    internal void OnOperationCollectionCreated(OperationCollection operationCollection, bool external = false) => OperationCollectionCreated?.Invoke(this, new DataEventArgs<OperationCollection>(operationCollection, external));

    internal void OnOperationCollectionStartDeleting(string path, bool external = false) => OperationCollectionStartDeleting?.Invoke(this, new DataEventArgs<string>(path, external));

    internal void OnOperationCollectionDeleted(string path, bool external = false) => OperationCollectionDeleted?.Invoke(this, new DataEventArgs<string>(path, external));

    internal void OnOperationCollectionChanged(OperationCollection operationCollection, bool external = false) => OperationCollectionChanged?.Invoke(this, new DataEventArgs<OperationCollection>(operationCollection, external));
}
