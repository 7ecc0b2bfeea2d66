/*
 * One history record of an operation: an id and timestamp fixed at creation, plus the operation's
 * details and its response messages as raw JSON.
 */
using Belvara.UI.Models.Operations;
using Newtonsoft.Json.Linq;
using System.Diagnostics.CodeAnalysis;

namespace Belvara.UI.Models.History;

[SuppressMessage("ReSharper", "CollectionNeverUpdated.Global", Justification = "This is a contract for the UI, not settable")]
public class OperationHistoryDetailEntry
{
  public int Id { get; init; }

  public DateTime Timestamp { get; init; }
  
  public OperationWithDetail Operation { get; set; }
  
  public List<JRaw> ResponseMessages { get; set; }
}
