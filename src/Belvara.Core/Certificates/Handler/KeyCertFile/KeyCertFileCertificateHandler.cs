/*
 * Loads a certificate from a PEM certificate file and a separate PEM private-key file. The
 * password and both paths are rendered in a new template context. The paths are expanded, checked
 * for emptiness and made absolute against the active project. An encrypted key is read when a
 * password is set, and on Windows the result is re-imported from PFX bytes. CryptographicException
 * is reported as InvalidCertificatesException naming both paths.
 */
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using Belvara.Core.Api.Projects;
using Belvara.Core.Api.Templating;
using Belvara.Core.Exceptions;
using Belvara.Data.Api.Extensions;
using Belvara.Data.Api.FileSystem;
using Belvara.Data.Api.Models;

namespace Belvara.Core.Certificates.Handler.KeyCertFile;

#pragma warning disable CA2000
internal class KeyCertFileCertificateHandler : ICertificateHandler<KeyCertFileCertificateOptions>
{
    /// <summary>
    /// This key is returned as Name and is also used as the storage hook's Type, which ties the
    /// options class to this handler.
    /// </summary>
    public const string Type = "key-cert-file";

    private readonly ITemplateService _templateService;
    private readonly IPathProvider _pathProvider;
    private readonly IProjectAccessor _projectAccessor;

    public KeyCertFileCertificateHandler(
            ITemplateService templateService,
            IPathProvider pathProvider,
            IProjectAccessor projectAccessor
    )
    {
        _templateService = templateService;
        _pathProvider = pathProvider;
        _projectAccessor = projectAccessor;
    }

    public string Name => Type;

    public async Task<X509Certificate2> LoadCertificate(ICertificate<KeyCertFileCertificateOptions> certificate)
    {
        // The context stays alive until the method returns, which covers all three renders.
        using var context = _templateService.NewContext();

        var password = await context.RenderIfNotNull(certificate.Options.Password);
        var certPath = await context.Render(certificate.Options.CertPath);
        certPath = _pathProvider.ExpandPath(certPath);

        var keyPath = await context.Render(certificate.Options.KeyPath);
        keyPath = _pathProvider.ExpandPath(keyPath);

        // The check runs after rendering and expansion, so a template or path that yields an empty
        // string is rejected too; the key path is checked only when the certificate path passes.
        if (string.IsNullOrEmpty(certPath))
        {
            throw new InvalidCertificatePathException(certificate.Name, certPath);
        }

        if (string.IsNullOrEmpty(keyPath))
        {
            throw new InvalidCertificatePathException(certificate.Name, keyPath);
        }

        var activeProject = _projectAccessor.ActiveProject;
        certPath = activeProject.ToAbsPath(certPath);
        keyPath = activeProject.ToAbsPath(keyPath);

        try
        {
            // https://github.com/dotnet/runtime/issues/23391
            var cert = string.IsNullOrEmpty(password)
                ? X509Certificate2.CreateFromPemFile(certPath, keyPath)
                : X509Certificate2.CreateFromEncryptedPemFile(certPath, password, keyPath);

            // On Windows the PEM-built certificate is exported to PFX bytes, loaded again as a new
            // instance, and the first instance is disposed, so the caller receives only the
            // re-imported one.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                var tempCert = cert;
                cert = new X509Certificate2(tempCert.Export(X509ContentType.Pfx));
                tempCert.Dispose();
            }

            return cert;
        }
        catch (System.Security.Cryptography.CryptographicException ex)
        {
            // Only CryptographicException is wrapped, and it carries the absolute paths; other
            // exceptions propagate unchanged.
            throw new InvalidCertificatesException(ex, certificate.Name, certPath, keyPath);
        }
    }
}
#pragma warning restore CA2000
