/*
 * Client callbacks that mirror changes to operations, operation directories and operation
 * collections: creation, change, move and deletion. Creation and change events carry full UI
 * models, moves carry move information, and deletions carry only a path.
 */
using Belvara.Core;
using Belvara.UI.Models;
using Belvara.UI.Models.Operations;

namespace Belvara.UI.ClientServices;

public interface IOperationClientService
{
    Task OperationCreated(DataEventArgs<Operation> operation);

    Task OperationChanged(DataEventArgs<Operation> operation);

    /// <summary>
    /// Each deletable item gets a start-deleting notification and a deleted notification, both
    /// identified by path.
    /// </summary>
    Task OperationStartDeleting(DataEventArgs<string> path);

    Task OperationDeleted(DataEventArgs<string> path);

    Task OperationMoved(DataEventArgs<MoveInformationModel> args);

    Task OperationDirectoryCreated(DataEventArgs<OperationDirectory> path);

    Task OperationDirectoryStartDeleting(DataEventArgs<string> path);

    Task OperationDirectoryDeleted(DataEventArgs<string> path);

    Task OperationDirectoryMoved(DataEventArgs<MoveInformationModel> args);

    Task OperationCollectionMoved(DataEventArgs<MoveInformationModel> args);

    Task OperationCollectionCreated(DataEventArgs<OperationCollection> args);

    Task OperationCollectionStartDeleting(DataEventArgs<string> path);

    Task OperationCollectionDeleted(DataEventArgs<string> path);

    Task OperationCollectionChanged(DataEventArgs<OperationCollection> operation);
}
