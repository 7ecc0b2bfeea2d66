/*
 * Identifies a history entry by operation path and entry id to load.
 */
namespace Belvara.UI.Models.Operations;

public class LoadOperationHistoryRequest
{
  public string OperationPath { get; set; } = string.Empty;
  public int HistoryEntryId { get; set; }
}
