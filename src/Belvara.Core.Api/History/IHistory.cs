using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;
using Belvara.Data.Api.Models;

namespace Belvara.Core.Api.History;

/// <summary>
/// Snapshot of a past invocation.
/// </summary>
public interface IHistoryDetailEntry<TDetails, TRequest>
    where TDetails : new()
    where TRequest : new()
{
    /// <summary>
    /// The request and invocation of the operation at the time, when it was started.
    /// </summary>
    IOperationWithDetail<TDetails, TRequest> Operation { get; }

    /// <summary>
    /// Messages are kept as raw JSON, so no message types are needed to read them.
    /// </summary>
    IReadOnlyCollection<JsonElement> InvokerMessages { get; }
}

public interface IHistory<TDetail, TRequest> where TDetail : new() where TRequest : new()
{
    /// <summary>
    /// Returns null when there is no history for this path and invoker.
    /// </summary>
    Task<IHistoryDetailEntry<TDetail, TRequest>?> GetLatest(string operationPath, string invokerName);
}
