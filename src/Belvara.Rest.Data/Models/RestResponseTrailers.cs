/*
 * Invoker message that carries HTTP trailers as key/value entries, empty by default.
 */
using Belvara.Data.Api.Models;

namespace Belvara.Rest.Data.Models;

public class RestResponseTrailers : InvokerMessage
{
	public List<RestKeyValueEntry> Trailers { get; set; } = [];
}
