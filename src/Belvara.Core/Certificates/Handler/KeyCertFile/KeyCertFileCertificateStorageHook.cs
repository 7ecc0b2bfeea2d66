/*
 * Adjusts path separators on the same Options object at each storage step. CertificateLoaded and
 * CertificateSaved apply ConvertToOsSpecificPathSeparators to both paths, and
 * PrepareCertificateForSave applies NormalizePathSeparators just before saving. Because the object
 * is changed in place, CertificateSaved converts the paths back so the in-memory options match
 * their loaded form again. Each step finishes synchronously and returns a completed task.
 */
using Belvara.Common.Utils;
using Belvara.Core.Api.Templating;
using Belvara.Data.Api.Models;
using Belvara.Data.Api.StorageHooks;

namespace Belvara.Core.Certificates.Handler.KeyCertFile;

public class KeyCertFileCertificateStorageHook : ICertificateStorageHook<KeyCertFileCertificateOptions>
{
    public string Type => KeyCertFileCertificateHandler.Type;

    public Task CertificateLoaded(ICertificate<KeyCertFileCertificateOptions> certificate)
    {
        certificate.Options.KeyPath = PathUtils.ConvertToOsSpecificPathSeparators(certificate.Options.KeyPath);
        certificate.Options.CertPath = PathUtils.ConvertToOsSpecificPathSeparators(certificate.Options.CertPath);

        return Task.CompletedTask;
    }

    public Task PrepareCertificateForSave(ICertificate<KeyCertFileCertificateOptions> certificate)
    {
        certificate.Options.KeyPath = PathUtils.NormalizePathSeparators(certificate.Options.KeyPath, false);
        certificate.Options.CertPath = PathUtils.NormalizePathSeparators(certificate.Options.CertPath, false);

        return Task.CompletedTask;
    }

    public Task CertificateSaved(ICertificate<KeyCertFileCertificateOptions> certificate)
    {
        certificate.Options.KeyPath = PathUtils.ConvertToOsSpecificPathSeparators(certificate.Options.KeyPath);
        certificate.Options.CertPath = PathUtils.ConvertToOsSpecificPathSeparators(certificate.Options.CertPath);

        return Task.CompletedTask;
    }
}
