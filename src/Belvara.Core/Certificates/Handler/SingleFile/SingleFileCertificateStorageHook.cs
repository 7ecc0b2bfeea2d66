/*
 * Adjusts the Path separators on the same Options object at each storage step:
 * ConvertToOsSpecificPathSeparators after loading and after saving, and NormalizePathSeparators
 * just before saving. CertificateSaved converts back so the in-memory object matches its loaded
 * form again.
 */
using Belvara.Common.Utils;
using Belvara.Core.Api.Templating;
using Belvara.Data.Api.Models;
using Belvara.Data.Api.StorageHooks;

namespace Belvara.Core.Certificates.Handler.SingleFile;

public class SingleFileCertificateStorageHook : ICertificateStorageHook<SingleFileCertificateOptions>
{
    public string Type => SingleFileCertificateHandler.Type;

    public Task CertificateLoaded(ICertificate<SingleFileCertificateOptions> certificate)
    {
        certificate.Options.Path = PathUtils.ConvertToOsSpecificPathSeparators(certificate.Options.Path);

        return Task.CompletedTask;
    }

    public Task PrepareCertificateForSave(ICertificate<SingleFileCertificateOptions> certificate)
    {
        certificate.Options.Path = PathUtils.NormalizePathSeparators(certificate.Options.Path, false);

        return Task.CompletedTask;
    }

    public Task CertificateSaved(ICertificate<SingleFileCertificateOptions> certificate)
    {
        certificate.Options.Path = PathUtils.ConvertToOsSpecificPathSeparators(certificate.Options.Path);

        return Task.CompletedTask;
    }
}
