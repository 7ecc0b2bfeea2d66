/*
 * Manages the active project's certificate list and loads certificate content. Add, Save and
 * Remove change the list in place, persist the whole project through ProjectService, then raise
 * CertificatesChanged with the updated list. Remove also calls RemoveCertificateFromAllSettings
 * before raising the event. Loading content picks the handler adapter registered under the
 * certificate's Type and asks it for an X509Certificate2.
 */
using Belvara.Core.Api.Certificates;
using Belvara.Core.Certificates.Handler;
using Belvara.Core.DirectorySettings;
using Belvara.Core.Exceptions;
using Belvara.Core.Projects;
using Belvara.Data.Models;
using Belvara.Infra.Adapters;

namespace Belvara.Core.Certificates;

public class CertificateService : ICertificateProvider
{
    private readonly AdapterProvider<string, ICertificateHandlerAdapter> _certificateHandlers;
    private readonly ProjectAccessor _projectAccessor;
    private readonly ProjectService _projectService;
    private readonly DirectorySettingsService _directorySettingsService;
    private readonly CertificateEvents _certificateEvents;

    public CertificateService(
            AdapterProvider<string, ICertificateHandlerAdapter> certificateHandlers,
            ProjectAccessor projectAccessor,
            ProjectService projectService,
            CertificateEvents certificateEvents,
            DirectorySettingsService directorySettingsService
    )
    {
        _certificateHandlers = certificateHandlers;
        _projectAccessor = projectAccessor;
        _projectService = projectService;
        _certificateEvents = certificateEvents;
        _directorySettingsService = directorySettingsService;
    }

    public Certificate GetCertificate(Guid id)
    {
        // Single throws InvalidOperationException when no certificate, or more than one, has this
        // Id.
        return _projectAccessor.ActiveProject.Certificates.Single(x => x.Id == id);
    }

    public List<Certificate> GetCertificates()
    {
        return _projectAccessor.ActiveProject.Certificates;
    }

    public async Task<Certificate> AddCertificate(Certificate certificate)
    {
        var project = _projectAccessor.ActiveProject;

        // Names must be unique within the project; string == compares ordinally, so "Api" and
        // "api" count as different names.
        if (project.Certificates.Any(x => x.Name == certificate.Name))
        {
            throw new CertificateAlreadyExistsException(certificate.Name);
        }

        // The list changes before StoreProject runs; if storing throws, the certificate stays in
        // memory and no event is raised.
        project.Certificates.Add(certificate);

        await _projectService.StoreProject(project);

        _certificateEvents.OnCertificatesChanged(project.Certificates, external: false);

        return certificate;
    }

    public async Task<Certificate> SaveCertificate(Certificate certificate)
    {
        var project = _projectAccessor.ActiveProject;

        // The certificate's own Id is excluded so that saving it without renaming does not clash
        // with itself.
        if (project.Certificates.Any(x => x.Name == certificate.Name && x.Id != certificate.Id))
        {
            throw new CertificateAlreadyExistsException(certificate.Name);
        }

        // Replaces the entry by Id and keeps its list position; an Id not in the list gives -1,
        // and the indexer then throws ArgumentOutOfRangeException.
        var index = project.Certificates.FindIndex(x => x.Id == certificate.Id);
        project.Certificates[index] = certificate;

        await _projectService.StoreProject(project);

        _certificateEvents.OnCertificatesChanged(project.Certificates, external: false);

        return certificate;
    }

    public async Task RemoveCertificate(Guid id)
    {
        var project = _projectAccessor.ActiveProject;
        // Single throws before anything is changed if the Id is missing.
        var certificate = project.Certificates.Single(x => x.Id == id);

        _ = project.Certificates.Remove(certificate);

        await _projectService.StoreProject(project);

        // This runs only after the project is stored, and the event fires last, after both steps.
        await _directorySettingsService.RemoveCertificateFromAllSettings(id);

        _certificateEvents.OnCertificatesChanged(project.Certificates, external: false);
    }

    public Type GetCertificateOptionsType(string certificateType)
    {
        // The adapter keyed by certificateType reports its handler's TOptions type.
        return _certificateHandlers.GetRequiredAdapter(certificateType).OptionsType;
    }

    public Task<System.Security.Cryptography.X509Certificates.X509Certificate2> GetCertificateContent(Guid certificateId)
    {
        var certificate = GetCertificate(certificateId);
        // A missing Id throws in GetCertificate before any adapter is looked up.
        return _certificateHandlers.GetRequiredAdapter(certificate.Type).LoadCertificate(certificate);
    }
}
