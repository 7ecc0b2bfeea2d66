/*
 * Form-urlencoded request body, held as a list of key/value entries.
 */
namespace Belvara.Rest.Data.Models.RequestContent;

public class UrlEncodedFormRequestContent
{
	public List<RestKeyValueEntry> Entries { get; set; } = [];
}
