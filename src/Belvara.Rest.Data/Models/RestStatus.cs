/*
 * HTTP status code, name and reason phrase. Ok covers 200–299, so 204 passes and 302 fails.
 */
namespace Belvara.Rest.Data.Models;

public class RestStatus
{
	public int StatusCode { get; set; }
	public bool Ok => StatusCode is >= 200 and < 300;
	public string StatusName { get; set; } = string.Empty;
	public string? ReasonPhrase { get; set; }
}
