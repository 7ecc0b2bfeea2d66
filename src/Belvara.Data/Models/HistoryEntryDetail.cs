/*
 * Details for a history entry: the operation content as a JSON string and its responses. It links
 * back to its entry through HistoryEntryId and HistoryEntry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belvara.Data.Api.Models;

namespace Belvara.Data.Models;

public class HistoryEntryDetail : BaseEntity, IHistoryEntryDetail
{
    public HistoryEntry? HistoryEntry { get; set; }

    IHistoryEntry? IHistoryEntryDetail.HistoryEntry
    {
        get => HistoryEntry;
        set => HistoryEntry = (HistoryEntry)value!;
    }

    public int HistoryEntryId { get; set; }

    /// <summary>
    /// Defaults to "{}", an empty JSON object.
    /// </summary>
    public string OperationContent { get; set; } = "{}";

    public ICollection<HistoryEntryResponse>? Responses { get; set; }

    ICollection<IHistoryEntryResponse> IHistoryEntryDetail.Responses
    {
        // Returns a new fixed-size array on each read, or an empty one when Responses is null.
        // Calling Add on it throws NotSupportedException and never reaches Responses.
        get => (Responses ?? Array.Empty<HistoryEntryResponse>()).ToArray();
        set => Responses = (ICollection<HistoryEntryResponse>)value;
    }
}
