/*
 * Adapts HistoryService lookups for the UI. Each method queries the core service and converts the
 * returned history entries into UI detail entries with HistoryMapper.
 */
using Belvara.Core.History;
using Belvara.UI.Mapping;
using Belvara.UI.Models.History;

namespace Belvara.UI.History;

public class HistoryUiService
{
  private readonly HistoryService _historyService;
  private readonly HistoryMapper _mapper;

  public HistoryUiService(HistoryMapper mapper, HistoryService historyService)
  {
    _mapper = mapper;
    _historyService = historyService;
  }

  public async Task<OperationHistoryDetailEntry?> GetLatest(GetLatestHistoryEntryRequest req)
  {
    var entry = await _historyService.GetLatest(req.OperationPath, req.InvokerName);
    // A missing entry is returned as null rather than mapped, so callers must handle the no-match
    // case.
    return entry == null ? null : _mapper.MapToUiHistoryEntry(entry);
  }

  public async Task<OperationHistoryDetailEntry?> GetById(int id)
  {
    var entry = await _historyService.GetById(id);
    return entry == null ? null : _mapper.MapToUiHistoryEntry(entry);
  }

  public async Task<List<OperationHistoryDetailEntry>> GetAll(GetLatestHistoryEntryRequest req)
  {
    // Lookups use the operation path and invoker name from the request, and the whole result list
    // goes to the mapper in one call.
    var entries = await _historyService.GetAll(req.OperationPath, req.InvokerName);
    return _mapper.MapToUiHistoryEntries(entries);
  }
}
