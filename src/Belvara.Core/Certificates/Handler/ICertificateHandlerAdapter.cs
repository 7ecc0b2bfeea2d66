/*
 * Untyped counterpart of ICertificateHandler: it reports its OptionsType and loads from a plain
 * ICertificate, so callers do not need to know TOptions.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Belvara.Data.Api.Models;
using Belvara.Infra.Api.Adapters;

namespace Belvara.Core.Certificates.Handler
{
    public interface ICertificateHandlerAdapter : IAdapter<string>
    {
        Type OptionsType { get; }

        Task<X509Certificate2> LoadCertificate(ICertificate certificate);
    }
}
