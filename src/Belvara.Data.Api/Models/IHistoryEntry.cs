/*
 * History is kept in three levels: an entry with its outcome and operation, an optional detail
 * holding the operation content, and the detail's responses. Each child stores its parent's id and
 * a nullable reference to the parent, and each response carries an Index.
 */
namespace Belvara.Data.Api.Models;

public interface IHistoryEntry
{
    int Id { get; set; }
    Guid ProjectId { get; set; }
    HistoryEntryState State { get; set; }
    DateTime Timestamp { get; set; }
    IOperation Operation { get; set; }

    IHistoryEntryDetail? Detail { get; set; }
}

public interface IHistoryEntryDetail
{
    int Id { get; set; }
    IHistoryEntry? HistoryEntry { get; set; }
    int HistoryEntryId { get; set; }

    string OperationContent { get; set; }
    ICollection<IHistoryEntryResponse> Responses { get; set; }
}

public interface IHistoryEntryResponse
{
    int Id { get; set; }
    int HistoryEntryDetailId { get; set; }
    IHistoryEntryDetail? HistoryEntryDetail { get; set; }

    int Index { get; set; }
    string Type { get; set; }
    string Content { get; set; }
}
