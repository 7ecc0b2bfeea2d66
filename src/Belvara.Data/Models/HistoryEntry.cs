/*
 * A history record for a project: the operation, a state, a timestamp and an optional detail. The
 * interface members map onto the concrete Operation and HistoryEntryDetail types through casts.
 */
using System;
using Belvara.Data.Api.Models;

namespace Belvara.Data.Models;

public class HistoryEntry : BaseEntity, IHistoryEntry
{
    public Guid ProjectId { get; set; }
    public Operation Operation { get; set; } = new();

    public HistoryEntryState State { get; set; }
    public DateTime Timestamp { get; set; }

    IOperation IHistoryEntry.Operation
    {
        get => Operation;
        // Assigning an IOperation that is not an Operation throws InvalidCastException.
        set => Operation = (Operation)value;
    }

    public HistoryEntryDetail? Detail { get; set; }

    IHistoryEntryDetail? IHistoryEntry.Detail
    {
        get => Detail;
        // A null value passes the cast and clears Detail.
        set => Detail = (HistoryEntryDetail)value!;
    }
}
