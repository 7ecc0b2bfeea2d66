/*
 * Text payload of a multipart part, with nullable inline Content and FilePath.
 */
namespace Belvara.Rest.Data.Models.RequestContent;

public class MultipartTextContent
{
	public string? Content { get; set; }
	public string? FilePath { get; set; }
}
