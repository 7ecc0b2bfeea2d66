/*
 * Adapts HistoryService results to the typed IHistory interface. The latest entry for an operation
 * and invoker is fetched, a missing entry stays null, and a found entry is rewrapped with its
 * response messages as invoker messages.
 */
using Belvara.Core.Api.History;
using Belvara.Data.Api.Models;

namespace Belvara.Core.History;

public class HistoryReader<TDetails, TRequest> : IHistory<TDetails, TRequest>
    where TDetails : new()
    where TRequest : new()
{
    private readonly HistoryService _history;

    public HistoryReader(HistoryService history)
    {
        _history = history;
    }

    public async Task<IHistoryDetailEntry<TDetails, TRequest>?> GetLatest(string operationPath, string invokerName)
    {
        var entry = await _history.GetLatest(operationPath, invokerName);

        if (entry == null)
        {
            return null;
        }

        // The hard cast throws InvalidCastException if the stored operation is not of the
        // requested detail and request types.
        return new HistoryDetailEntry<TDetails, TRequest>(
            (IOperationWithDetail<TDetails, TRequest>)entry.Operation,
            entry.ResponseMessages
        );
    }
}
