/*
 * Final response message: the stored body's Location, its Size, the DurationMillis, and an
 * optional file name. Both content-type properties are marked Obsolete and point callers to
 * RestResponseHeaders.
 */
using Belvara.Data.Api.Models;

namespace Belvara.Rest.Data.Models;

public class RestResponseMessage : InvokerMessage
{
	/// <summary>
	///     Path to the response
	/// </summary>
	public string Location { get; set; } = string.Empty;

	public long Size { get; set; }

	[Obsolete("Replaced by RestResponseHeaders.ContentType")]
	public RestResponseContentType ContentType { get; set; }

	[Obsolete("Replaced by RestResponseHeaders.RawContentType")]
	public string? RawContentType { get; set; }

	public double DurationMillis { get; set; }

	public string? ResponseFileName { get; set; }
}
