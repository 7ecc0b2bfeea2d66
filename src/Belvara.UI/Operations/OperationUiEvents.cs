/*
 * Relays operation, operation-directory and operation-collection events from OperationEvents to
 * the client. Register subscribes one handler per event. Each handler either passes path-based
 * arguments straight through or builds new event arguments holding the mapped UI model and the
 * original External flag, then calls the matching client method. The returned tasks are discarded,
 * so handlers return before the client call completes and its failures are not observed here.
 */
using Belvara.Core;
using Belvara.Core.Operations;
using Belvara.Data.Api.Models;
using Belvara.Data.Models;
using Belvara.UI.Api.UiServices;
using Belvara.UI.ClientServices;
using Belvara.UI.Mapping;
using Belvara.UI.Models;

namespace Belvara.UI.Operations;

public class OperationUiEvents(OperationEvents events, OperationMapper mapper, IOperationClientService clientService) : IUiEventService
{
  private readonly OperationEvents _events = events;
  private readonly OperationMapper _mapper = mapper;
  private readonly IOperationClientService _clientService = clientService;

  /// <summary>
  /// Each call attaches every handler again, so repeated calls duplicate client notifications.
  /// </summary>
  public void Register()
  {
    _events.OperationChanged += OperationChanged;
    _events.OperationCreated += OperationCreated;

    // Deletion is reported in two steps, a start notice and a final one, and each is forwarded
    // separately.
    _events.OperationStartDeleting += OperationStartDeleting;
    _events.OperationDeleted += OperationDeleted;
    _events.OperationMoved += OperationMoved;

    // Directory events cover creation, move and two-step deletion.
    _events.OperationDirectoryCreated += OperationDirectoryCreated;
    _events.OperationDirectoryMoved += OperationDirectoryMoved;
    _events.OperationDirectoryStartDeleting += OperationDirectoryStartDeleting;
    _events.OperationDirectoryDeleted += OperationDirectoryDeleted;

    // Collections additionally report changes, which are mapped like creations.
    _events.OperationCollectionMoved += OperationCollectionMoved;
    _events.OperationCollectionCreated += OperationCollectionCreated;
    _events.OperationCollectionStartDeleting += OperationCollectionStartDeleting;
    _events.OperationCollectionDeleted += OperationCollectionDeleted;
    _events.OperationCollectionChanged += OperationCollectionChanged;
  }

  /// <summary>
  /// Delete notices carry only a path string, so the original arguments are forwarded without
  /// mapping.
  /// </summary>
  private void OperationDirectoryStartDeleting(object? sender, DataEventArgs<string> e)
  {
    _ = _clientService.OperationDirectoryStartDeleting(e);
  }

  private void OperationDirectoryDeleted(object? sender, DataEventArgs<string> e)
  {
    _ = _clientService.OperationDirectoryDeleted(e);
  }

  private void OperationDirectoryCreated(object? sender, DataEventArgs<OperationDirectory> e)
  {
    // Rewrapping keeps External from the source event while swapping the core directory for its UI
    // form.
    var mappedArgs = new DataEventArgs<Models.Operations.OperationDirectory>(_mapper.MapToUiOperationDirectory(e.Data), e.External);
    _ = _clientService.OperationDirectoryCreated(mappedArgs);
  }

  private void OperationDirectoryMoved(object? sender, DataEventArgs<MoveInformation> e)
  {
    // Directory, operation and collection moves all go through MapToUiMoveInformation; only the
    // client method differs.
    var mappedArgs = new DataEventArgs<MoveInformationModel>(_mapper.MapToUiMoveInformation(e.Data), e.External);
    _ = _clientService.OperationDirectoryMoved(mappedArgs);
  }

  private void OperationStartDeleting(object? sender, DataEventArgs<string> e)
  {
    _ = _clientService.OperationStartDeleting(e);
  }

  private void OperationDeleted(object? sender, DataEventArgs<string> e)
  {
    _ = _clientService.OperationDeleted(e);
  }

  private void OperationMoved(object? sender, DataEventArgs<MoveInformation> e)
  {
    var mappedArgs = new DataEventArgs<MoveInformationModel>(_mapper.MapToUiMoveInformation(e.Data), e.External);
    _ = _clientService.OperationMoved(mappedArgs);
  }

  private void OperationCreated(object? sender, DataEventArgs<IOperation> e)
  {
    // Created and changed operations are mapped identically; the client tells them apart only by
    // which method is called.
    var mappedArgs = new DataEventArgs<Models.Operations.Operation>(_mapper.MapToUiOperation(e.Data), e.External);
    _ = _clientService.OperationCreated(mappedArgs);
  }

  private void OperationChanged(object? sender, DataEventArgs<IOperation> e)
  {
    var mappedArgs = new DataEventArgs<Models.Operations.Operation>(_mapper.MapToUiOperation(e.Data), e.External);
    _ = _clientService.OperationChanged(mappedArgs);
  }

  private void OperationCollectionMoved(object? sender, DataEventArgs<MoveInformation> e)
  {
    var mappedArgs = new DataEventArgs<MoveInformationModel>(_mapper.MapToUiMoveInformation(e.Data), e.External);
    _ = _clientService.OperationCollectionMoved(mappedArgs);
  }

  private void OperationCollectionCreated(object? sender, DataEventArgs<OperationCollection> e)
  {
    // Created and changed collections both use MapToUiOperationCollection, so the client receives
    // the same UI collection shape for each.
    var mappedArgs = new DataEventArgs<Models.Operations.OperationCollection>(_mapper.MapToUiOperationCollection(e.Data), e.External);
    _ = _clientService.OperationCollectionCreated(mappedArgs);
  }

  private void OperationCollectionStartDeleting(object? sender, DataEventArgs<string> e)
  {
    _ = _clientService.OperationCollectionStartDeleting(e);
  }

  private void OperationCollectionDeleted(object? sender, DataEventArgs<string> e)
  {
    _ = _clientService.OperationCollectionDeleted(e);
  }

  private void OperationCollectionChanged(object? sender, DataEventArgs<OperationCollection> e)
  {
    var mappedArgs = new DataEventArgs<Models.Operations.OperationCollection>(_mapper.MapToUiOperationCollection(e.Data), e.External);
    _ = _clientService.OperationCollectionChanged(mappedArgs);
  }
}
