/*
 * Request body kinds: none, four text formats, file, multipart and urlencoded form.
 */
namespace Belvara.Rest.Data.Models;

public enum RestRequestContentType
{
	None,
	Json,
	Xml,
	Yaml,
	Raw,
	File,
	Multipart,
	UrlEncodedForm
}
