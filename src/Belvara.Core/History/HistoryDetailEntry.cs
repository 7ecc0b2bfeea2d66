/*
 * Immutable pairing of a typed operation with the invoker messages recorded for it as raw JSON
 * elements. HistoryReader builds it from a stored history entry.
 */
using Belvara.Core.Api.History;
using Belvara.Data.Api.Models;
using System.Text.Json;

namespace Belvara.Core.History;

public class HistoryDetailEntry<TDetails, TRequest> : IHistoryDetailEntry<TDetails, TRequest>
    where TDetails : new()
    where TRequest : new()
{
    public HistoryDetailEntry(IOperationWithDetail<TDetails, TRequest> operation, IReadOnlyCollection<JsonElement> invokerMessages)
    {
        Operation = operation;
        InvokerMessages = invokerMessages;
    }

    public IOperationWithDetail<TDetails, TRequest> Operation { get; }

    public IReadOnlyCollection<JsonElement> InvokerMessages { get; }
}
