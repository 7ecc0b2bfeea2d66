/*
 * A message tagged with the id of its invoker; Body is an untyped object, so any payload shape can
 * be carried.
 */
using System.Diagnostics.CodeAnalysis;

namespace Belvara.UI.Models.Operations;

[SuppressMessage("ReSharper", "NotAccessedPositionalProperty.Global", Justification = "This is a backend/frontend contract")]
public class InvokerMessage
{
  public Guid InvokerId { get; set; }

  public object? Body { get; set; }
}
