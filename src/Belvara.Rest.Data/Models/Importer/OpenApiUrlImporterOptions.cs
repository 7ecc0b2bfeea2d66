/*
 * Options for fetching an OpenAPI document by URL, which also serve as HTTP client options.
 * DisableAutoRedirect is fixed to false, so redirects are always followed. ShallowCopy copies the
 * three settable properties.
 */
namespace Belvara.Rest.Data.Models.Importer;

public class OpenApiUrlImporterOptions : IRestHttpClientOptions
{
	public string Url { get; set; } = string.Empty;
	public bool DisableAutoRedirect => false;
	public Guid? AuthId { get; set; }
	public bool DisableServerCertificateValidation { get; set; }

	public OpenApiUrlImporterOptions ShallowCopy()
	{
		return new OpenApiUrlImporterOptions
		{
			Url = Url,
			AuthId = AuthId,
			DisableServerCertificateValidation = DisableServerCertificateValidation
		};
	}
}
