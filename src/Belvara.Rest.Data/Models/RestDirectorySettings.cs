/*
 * Directory-level REST settings that mirror the endpoint, parameter, inheritance, HTTP version and
 * client switch fields of RestOperationDetail. Every member is nullable, so an unset value stays
 * distinct from an explicit false or an empty list.
 */
using Belvara.Data.Api.FileSystem;

namespace Belvara.Rest.Data.Models;

public class RestDirectorySettings
{
	public string? Endpoint { get; set; }
	public List<RestKeyValueEntry>? Headers { get; set; }
	public List<RestKeyValueEntry>? QueryParams { get; set; }
	public List<RestKeyValueEntry>? PathParams { get; set; }
	public bool? InheritedHeadersIgnored { get; set; }
	public bool? InheritedQueryParamsIgnored { get; set; }
	public bool? DisableServerCertificateValidation { get; set; }
	public bool? DisableAutoRedirect { get; set; }
	public RestHttpVersionPolicy? VersionPolicy { get; set; }
	public RestHttpVersion? Version { get; set; }
}
