/*
 * Resolves a certificate id to an X509Certificate2 asynchronously.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace Belvara.Core.Api.Certificates;

public interface ICertificateProvider
{
    Task<X509Certificate2> GetCertificateContent(Guid certificateId);
}
