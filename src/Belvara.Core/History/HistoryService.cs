/*
 * Thin layer over HistoryStorage that scopes every read and write to ProjectAccessor's active
 * project. The project is read at each call, not at construction. Lookups by operation path and
 * invoker, by id, or for all entries of an operation are passed straight through.
 */
using Belvara.Core.Projects;
using Belvara.Data;
using Belvara.Data.Api.Models;
using Belvara.Data.Models;

namespace Belvara.Core.History;

public class HistoryService
{
    private readonly ProjectAccessor _projectAccessor;

    private readonly HistoryStorage _historyStorage;

    public HistoryService(
        ProjectAccessor projectAccessor,
        HistoryStorage historyStorage
    )
    {
        _projectAccessor = projectAccessor;
        _historyStorage = historyStorage;
    }

    public Task<OperationHistoryDetailEntry?> GetLatest(string operationPath, string invokerName)
    {
        return _historyStorage.GetLatest(_projectAccessor.ActiveProject, operationPath, invokerName);
    }

    public Task<OperationHistoryDetailEntry?> GetById(int id)
    {
        return _historyStorage.GetById(_projectAccessor.ActiveProject, id);
    }

    public Task<List<OperationHistoryDetailEntry>> GetAll(string operationPath, string invokerName)
    {
        return _historyStorage.GetAll(_projectAccessor.ActiveProject, operationPath, invokerName);
    }

    public Task CreateEntry(IOperationWithDetail operation, HistoryEntryState state, IEnumerable<InvokerMessage> messages)
    {
        // Only messages flagged Historize are passed on. The filter is lazy and runs when the
        // storage enumerates the sequence.
        return _historyStorage.CreateEntry(
            _projectAccessor.ActiveProject,
            operation,
            state,
            messages.Where(x => x.Historize)
        );
    }
}
