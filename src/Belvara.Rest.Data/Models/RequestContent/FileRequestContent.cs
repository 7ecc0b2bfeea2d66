/*
 * Request body that comes from a file, identified by its path.
 */
namespace Belvara.Rest.Data.Models.RequestContent;

public class FileRequestContent
{
	public string Path { get; set; } = string.Empty;
}
