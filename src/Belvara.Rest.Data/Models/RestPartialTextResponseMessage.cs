/*
 * Partial text chunk of a response; it overrides Historize to return false.
 */
using Belvara.Data.Api.Models;

namespace Belvara.Rest.Data.Models;

public class RestPartialTextResponseMessage : InvokerMessage
{
	public string Chunk { get; set; } = string.Empty;

	public override bool Historize => false;
}
