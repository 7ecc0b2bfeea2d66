/*
 * Picks a request by index within the invoker that has the given id.
 */
namespace Belvara.UI.Models.Operations;

public class SendRequest
{
  public Guid InvokerId { get; set; }
  public int RequestIndex { get; set; }
}
