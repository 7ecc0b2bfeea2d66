/*
 * Relays importer events to the client. Register subscribes three handlers to ImporterEvents. Each
 * handler converts the core payload into UI models where needed and hands it to the importer
 * client service without awaiting the returned task, so client failures are not observed here.
 */
using Belvara.Core;
using Belvara.Core.Importer;
using Belvara.Data.Models;
using Belvara.UI.Api.UiServices;
using Belvara.UI.ClientServices;
using Belvara.UI.Mapping;

namespace Belvara.UI.Importer;

public class ImporterUiEvents(ImporterMapper mapper, OperationMapper operationMapper, IImporterClientService importerClientService, ImporterEvents importerEvents) : IUiEventService
{
  private readonly ImporterMapper _mapper = mapper;
  private readonly OperationMapper _operationMapper = operationMapper;
  private readonly IImporterClientService _importerClientService = importerClientService;
  private readonly ImporterEvents _importerEvents = importerEvents;

  /// <summary>
  /// Each call attaches the handlers again, so calling Register more than once would make every
  /// event reach the client repeatedly.
  /// </summary>
  public void Register()
  {
    _importerEvents.ImportStreamsChanged += ImportStreamsChanged;
    _importerEvents.ImporterStateChanged += ImporterStateChanged;
    _importerEvents.UnimportedOperationsChanged += UnimportedOperationsChanged;
  }

  private void ImporterStateChanged(object? sender, DataEventArgs<ImporterState> e)
  {
    // The importer state goes to the client unmapped, as the same object the event carried.
    _ = _importerClientService.ImporterStateChanged(e.Data);
  }

  private void ImportStreamsChanged(object? sender, DataEventArgs<List<ImportStream>> e)
  {
    // The new arguments carry the mapped streams together with the External flag of the original
    // event.
    var mappedEvents = new DataEventArgs<List<Models.ImportStreams.ImportStream>>(_mapper.MapToUiImportStreams(e.Data), e.External);
    _ = _importerClientService.ImportStreamsChanged(mappedEvents);
  }

  private void UnimportedOperationsChanged(object? sender, SimpleDataEventArgs<List<Data.Api.Models.IOperation>> e)
  {
    // Only the mapped list is forwarded, because these event arguments have no External flag to
    // carry over.
    List<Models.Operations.Operation> mappedEvents = _operationMapper.MapToUiOperations(e.Data);
    _ = _importerClientService.UnimportedOperationsChanged(mappedEvents);
  }
}
