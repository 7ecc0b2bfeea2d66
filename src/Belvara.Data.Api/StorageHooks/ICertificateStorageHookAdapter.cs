/*
 * Adapts a typed certificate hook to an untyped interface, so callers can pick a hook by string
 * key and pass plain ICertificate values. OptionsType reports TOptions, and each method casts the
 * certificate to ICertificate<TOptions> before forwarding it.
 */
using Belvara.Data.Api.Models;
using Belvara.Infra.Api.Adapters;
using ICertificate = Belvara.Data.Api.Models.ICertificate;

namespace Belvara.Data.Api.StorageHooks;

public interface ICertificateStorageHookAdapter : IAdapter<string>
{
    Type OptionsType { get; }

    Task CertificateLoaded(ICertificate certificate);

    Task PrepareCertificateForSave(ICertificate certificate);

    Task CertificateSaved(ICertificate certificate);
}

public class CertificateStorageHookAdapter<TOptions>(ICertificateStorageHook<TOptions> hook) : ICertificateStorageHookAdapter
    where TOptions : new()
{
    /// <summary>
    /// The key is the hook's Type string.
    /// </summary>
    public string Key => hook.Type;

    public Type OptionsType => typeof(TOptions);

    public Task CertificateLoaded(Models.ICertificate certificate)
    {
        // The cast throws InvalidCastException when the certificate does not implement
        // ICertificate<TOptions> for this adapter's TOptions; the other two methods behave the
        // same way.
        return hook.CertificateLoaded((ICertificate<TOptions>)certificate);
    }

    public Task PrepareCertificateForSave(Models.ICertificate certificate)
    {
        return hook.PrepareCertificateForSave((ICertificate<TOptions>)certificate);
    }

    public Task CertificateSaved(Models.ICertificate certificate)
    {
        return hook.CertificateSaved((ICertificate<TOptions>)certificate);
    }
}
