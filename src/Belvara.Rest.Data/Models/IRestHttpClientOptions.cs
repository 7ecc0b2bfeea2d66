/*
 * Two HTTP client switches, implemented by URL importer options and operation details.
 */
namespace Belvara.Rest.Data.Models;

public interface IRestHttpClientOptions
{
	bool DisableAutoRedirect { get; }
	bool DisableServerCertificateValidation { get; }
}
