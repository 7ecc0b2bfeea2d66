/*
 * Loads a certificate from a single file. The password and path are rendered in a new template
 * context; the path is then expanded, rejected if empty and made absolute against the active
 * project. The file is opened with or without the password. CryptographicException is reported as
 * InvalidCertificateException naming the absolute path.
 */
using System.Security.Cryptography.X509Certificates;
using Belvara.Core.Api.Projects;
using Belvara.Core.Api.Templating;
using Belvara.Core.Exceptions;
using Belvara.Data.Api.Extensions;
using Belvara.Data.Api.FileSystem;
using Belvara.Data.Api.Models;

namespace Belvara.Core.Certificates.Handler.SingleFile;

internal class SingleFileCertificateHandler : ICertificateHandler<SingleFileCertificateOptions>
{
    public const string Type = "single-file";

    private readonly ITemplateService _templateService;
    private readonly IPathProvider _pathProvider;
    private readonly IProjectAccessor _projectAccessor;

    public SingleFileCertificateHandler(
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

    public async Task<X509Certificate2> LoadCertificate(ICertificate<SingleFileCertificateOptions> certificate)
    {
        using var context = _templateService.NewContext();

        var password = await context.RenderIfNotNull(certificate.Options.Password);

        var path = await context.Render(certificate.Options.Path);
        path = _pathProvider.ExpandPath(path);

        // The check runs after rendering and expansion, so a template that yields nothing is
        // caught here.
        if (string.IsNullOrEmpty(path))
        {
            throw new InvalidCertificatePathException(certificate.Name, path);
        }

        path = _projectAccessor.ActiveProject.ToAbsPath(path);

        try
        {
            // A null or empty rendered password takes the path-only constructor.
            return string.IsNullOrEmpty(password) ? new X509Certificate2(path) : new X509Certificate2(path, password);
        }
        catch (System.Security.Cryptography.CryptographicException ex)
        {
            throw new InvalidCertificateException(ex, certificate.Name, path);
        }
    }
}
