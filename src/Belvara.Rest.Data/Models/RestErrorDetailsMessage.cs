/*
 * Invoker message with a required error message and optional detail text.
 */
using Belvara.Data.Api.Models;

namespace Belvara.Rest.Data.Models;

public class RestErrorDetailsMessage : InvokerMessage
{
	public required string Message { get; set; }
	public string? Detail { get; set; }
}
