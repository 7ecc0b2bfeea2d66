/*
 * One parsed streamed event: event name, id, raw and formatted data, elapsed milliseconds, and the
 * declared and guessed content types, all nullable.
 */
using Belvara.Data.Api.Models;

namespace Belvara.Rest.Data.Models;

public class RestStreamedEventMessage : InvokerMessage
{
	public string? Event { get; set; }
	public string? Id { get; set; }
	public string? Data { get; set; }
	public string? FormattedData { get; set; }
	public double DurationMillis { get; set; }
	public RestResponseContentType? ContentType { get; set; }
	public RestResponseContentType? GuessedContentType { get; set; }
}
