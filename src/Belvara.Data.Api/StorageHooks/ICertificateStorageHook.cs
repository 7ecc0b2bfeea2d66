/*
 * Typed callbacks around loading and saving certificates of one Type.
 * CertificateStorageHookAdapter exposes that Type as its key and forwards calls to these methods.
 */
using Belvara.Data.Api.Models;
using ICertificate = Belvara.Data.Api.Models.ICertificate;

namespace Belvara.Data.Api.StorageHooks;

public interface ICertificateStorageHook<TOptions> where TOptions : new()
{
    string Type { get; }

    public Task CertificateLoaded(ICertificate<TOptions> certificate);

    public Task PrepareCertificateForSave(ICertificate<TOptions> certificate);

    public Task CertificateSaved(ICertificate<TOptions> certificate);
}
