/*
 * Final outcome recorded on a history entry.
 */
namespace Belvara.Data.Api.Models;

public enum HistoryEntryState
{
    Completed,
    Cancelled,
    Failed,
}
