/*
 * File part of a multipart entry, identified by its path.
 */
namespace Belvara.Rest.Data.Models.RequestContent;

public class MultipartFileContent
{
	public string Path { get; set; } = string.Empty;
}
