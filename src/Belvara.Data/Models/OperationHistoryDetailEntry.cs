/*
 * Records one executed operation with its detail and the JSON response messages. Id and Timestamp
 * can be set only during initialization.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using Belvara.Data.Api.Models;

namespace Belvara.Data.Models;

public class OperationHistoryDetailEntry
{
    public OperationHistoryDetailEntry(
        IOperationWithDetail operation,
        IReadOnlyCollection<JsonElement> responseMessages)
    {
        Operation = operation;
        ResponseMessages = responseMessages;
    }

    public int Id { get; init; }
    public DateTime Timestamp { get; init; }
    public IOperationWithDetail Operation { get; }
    public IReadOnlyCollection<JsonElement> ResponseMessages { get; }
}
