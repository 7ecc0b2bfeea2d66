/*
 * Wraps a typed ICertificateHandler<TOptions> behind the non-generic ICertificateHandlerAdapter,
 * exposing the handler's Name as Key and TOptions as OptionsType.
 */
using Belvara.Data.Api.Models;
using Belvara.Infra.Api.Adapters;

namespace Belvara.Core.Certificates.Handler;

public class CertificateHandlerAdapter<TOptions> : ICertificateHandlerAdapter
        where TOptions : new()
{
    private readonly ICertificateHandler<TOptions> _handler;

    public CertificateHandlerAdapter(ICertificateHandler<TOptions> handler)
    {
        _handler = handler;
    }

    public string Key => _handler.Name;

    public Type OptionsType => typeof(TOptions);

    public Task<System.Security.Cryptography.X509Certificates.X509Certificate2> LoadCertificate(ICertificate certificate)
    {
        // The cast throws InvalidCastException when the certificate is not an
        // ICertificate<TOptions>.
        return _handler.LoadCertificate((ICertificate<TOptions>)certificate);
    }
}
