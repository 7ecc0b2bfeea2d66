/*
 * Invoker message with response status, headers, file name and content-type info. Status and
 * Headers start non-null.
 */
using Belvara.Data.Api.Models;

namespace Belvara.Rest.Data.Models;

public class RestResponseHeaders : InvokerMessage
{
	public RestStatus Status { get; set; } = new();
	public List<RestKeyValueEntry> Headers { get; set; } = [];

	public string? ResponseFileName { get; set; }
	public RestResponseContentTypeInfo ContentType { get; set; }
}
