/*
 * Turns each loaded project certificate into a Certificate<T>, where T is the options type of the
 * hook adapter registered for the certificate's Type. It also runs that adapter's hooks when
 * certificates are loaded, before they are saved and after they are saved.
 */
using Belvara.Common.Extensions;
using Belvara.Common.Utils;
using Belvara.Data.Api.Models;
using Belvara.Data.Api.StorageHooks;
using Belvara.Data.Models;
using Belvara.Infra.Adapters;

namespace Belvara.Data;

public class CertificateStorage(
    AdapterProvider<string, ICertificateStorageHookAdapter> certificateStorageHooks
)
{
    private readonly AdapterProvider<string, ICertificateStorageHookAdapter> _certificateStorageHooks = certificateStorageHooks;

    internal async Task LoadCertificatesForProject(Project project)
    {
        var certificates = project.Certificates;

        // The local variable keeps the original list, so the loop enumerates it while the project
        // receives a fresh list of converted certificates.
        project.Certificates = [];
        foreach (var certificate in certificates)
        {
            var adapter = _certificateStorageHooks.GetRequiredAdapter(certificate.Type);
            var optionsType = adapter.OptionsType;

            var actualCertificateType = typeof(Certificate<>).MakeGenericType(optionsType);
            // Options come from the stored JSON when RawOptions is a JsonElement; otherwise a new
            // default instance of the options type is used.
            var options = certificate.RawOptions is System.Text.Json.JsonElement json
                ? JsonUtil.Deserialize(json, optionsType)
                : optionsType.NewInstance();

            var genericCertificate = (Models.Certificate)actualCertificateType.NewInstance(certificate, options)!;

            // The hook is awaited before the certificate is added, so certificates are processed
            // one at a time in their original order.
            await adapter.CertificateLoaded(genericCertificate);

            project.Certificates.Add(genericCertificate);
        }
    }

    internal async Task PrepareCertificatesForSave(List<Models.Certificate> certificates)
    {
        await CallCertificateHooks(certificates, (adapter, certificate) => adapter.PrepareCertificateForSave(certificate));
    }

    internal async Task CleanUpCertificatesAfterSave(List<Models.Certificate> certificates)
    {
        await CallCertificateHooks(certificates, (adapter, certificate) => adapter.CertificateSaved(certificate));
    }

    private async Task CallCertificateHooks(
        List<Models.Certificate> certificates,
        Func<ICertificateStorageHookAdapter, Models.Certificate, Task> hook
    )
    {
        // Hooks run one after another, and the adapter is looked up for each certificate because
        // one list may mix certificate types.
        foreach (var certificate in certificates)
        {
            var adapter = _certificateStorageHooks.GetRequiredAdapter(certificate.Type);
            await hook.Invoke(adapter, certificate);
        }
    }
}
