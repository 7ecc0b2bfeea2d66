/*
 * Stored definition of a REST operation: path, HTTP method, optional endpoint, imported-operation
 * id, header, query and path parameters, inheritance flags, response JsonPath and XPath selectors,
 * and HTTP version and client settings. It extends the computed details. It implements
 * IRestHttpClientOptions explicitly, so callers typed as that interface see an unset flag as
 * false. The public nullable properties still keep unset distinct from false.
 */
using Belvara.Data.Api.FileSystem;
using Belvara.Data.Api.Models;

namespace Belvara.Rest.Data.Models;

public class RestOperationDetail : RestOperationComputedDetails, IRestHttpClientOptions
{
	public string Path { get; set; } = string.Empty;
	public string Method { get; set; } = string.Empty;
	public string? Endpoint { get; set; }

	public string? ImportedOperationId { get; set; }
	public List<RestKeyValueEntry>? Headers { get; set; }
	public List<RestKeyValueEntry>? QueryParams { get; set; }
	public List<RestKeyValueEntry>? PathParams { get; set; }
	public bool? InheritedHeadersIgnored { get; set; }
	public bool? InheritedQueryParamsIgnored { get; set; }
	public bool? DisableServerCertificateValidation { get; set; }

	// BODY
	public string? ResponseJsonPath { get; set; }
	public string? ResponseXPath { get; set; }

	public bool? DisableAutoRedirect { get; set; }
	public RestHttpVersionPolicy? VersionPolicy { get; set; }
	public RestHttpVersion? Version { get; set; }

	bool IRestHttpClientOptions.DisableServerCertificateValidation =>
		DisableServerCertificateValidation.GetValueOrDefault();

	bool IRestHttpClientOptions.DisableAutoRedirect => DisableAutoRedirect.GetValueOrDefault();
}
