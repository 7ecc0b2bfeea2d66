namespace Belvara.Rest.Data.Models;

public class RestRequest
{
	/// <summary>
	/// Path of the body file. Storage read and write throw when it is null.
	/// </summary>
	public string? Location { get; set; }

	public RestRequestContentType ContentType { get; set; }

	/// <summary>
	///     null for None
	///     string for Json/Xml/Yaml/Raw
	///     string|null for File
	///     UrlEncodedFormRequestContent for UrlEncodedForm
	///     MultipartRequestContent for Multipart
	/// </summary>
	public object? Content { get; set; }
}
