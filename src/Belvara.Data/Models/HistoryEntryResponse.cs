/*
 * One response belonging to a history entry detail, with an index, a type string and JSON content.
 * It links back through HistoryEntryDetailId and HistoryEntryDetail.
 */
using System;
using Belvara.Data.Api.Models;

namespace Belvara.Data.Models;

public class HistoryEntryResponse : BaseEntity, IHistoryEntryResponse
{
    public int HistoryEntryDetailId { get; set; }

    public HistoryEntryDetail? HistoryEntryDetail { get; set; }

    IHistoryEntryDetail? IHistoryEntryResponse.HistoryEntryDetail
    {
        get => HistoryEntryDetail;
        set => HistoryEntryDetail = (HistoryEntryDetail)value!;
    }

    public int Index { get; set; }

    public string Type { get; set; } = string.Empty;
    /// <summary>
    /// Defaults to "{}", an empty JSON object.
    /// </summary>
    public string Content { get; set; } = "{}";
}
