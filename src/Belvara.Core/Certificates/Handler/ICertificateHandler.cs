/*
 * Loads an X509 certificate from a certificate whose options are of type TOptions; each handler
 * has a name.
 */
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Belvara.Data.Api.Models;

namespace Belvara.Core.Certificates.Handler
{
    public interface ICertificateHandler<TOptions>
        where TOptions : new()
    {
        string Name { get; }

        Task<X509Certificate2> LoadCertificate(ICertificate<TOptions> certificate);
    }
}
