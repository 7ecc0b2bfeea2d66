/*
 * Names an operation by invoker name and path in order to fetch its latest history entry.
 */
namespace Belvara.UI.Models.History;

public class GetLatestHistoryEntryRequest
{
  public string InvokerName { get; set; } = string.Empty;

  public string OperationPath { get; set; } = string.Empty;
}
