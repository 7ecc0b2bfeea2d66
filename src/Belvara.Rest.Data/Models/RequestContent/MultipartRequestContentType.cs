/*
 * Kinds a multipart part can take: four text formats or a file.
 */
namespace Belvara.Rest.Data.Models.RequestContent;

public enum MultipartRequestContentType
{
	Json,
	Xml,
	Yaml,
	Raw,
	File
}
