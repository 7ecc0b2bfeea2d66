/*
 * Multipart request body: a list of entries plus an optional boundary string. Each entry has a
 * part name, a content type, a MultipartRequestContentType tag, and nullable text and file payload
 * slots.
 */
namespace Belvara.Rest.Data.Models.RequestContent;

public class MultipartRequestContent
{
	public List<MultipartRequestContentEntry> Entries { get; set; } = [];
	public string? Boundary { get; set; }
}

public class MultipartRequestContentEntry
{
	public string Name { get; set; } = string.Empty;
	public string ContentType { get; set; } = string.Empty;
	public MultipartRequestContentType Type { get; set; }
	public MultipartTextContent? TextContent { get; set; }
	public MultipartFileContent? FileContent { get; set; }
}
