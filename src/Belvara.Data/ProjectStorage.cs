/*
 * Loads, saves and creates project files through IFileService. It delegates import streams and
 * certificates to their own storage classes. Loading resolves the project path, reads the project
 * JSON, and then fills in import streams and certificates. Saving runs the prepare steps, writes
 * the project, and then runs the clean-up steps, in that order.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Belvara.Data.Api.FileSystem;
using Belvara.Data.Models;

namespace Belvara.Data;

public class ProjectStorage
{
    private readonly IFileService _fileService;
    private readonly ImportStreamStorage _importStreamStorage;
    private readonly CertificateStorage _certificateStorage;

    public ProjectStorage(IFileService fileService, ImportStreamStorage importStreamStorage, CertificateStorage certificateStorage)
    {
        _fileService = fileService;
        _importStreamStorage = importStreamStorage;
        _certificateStorage = certificateStorage;
    }

    /// <summary>
    /// Import streams and certificates are loaded only after the project JSON has been read,
    /// because both loaders take the deserialized project.
    /// </summary>
    public async Task<Project> LoadProject(string path)
    {
        var projectPath = ResolveProjectPath(path);

        var project = await _fileService.ReadJson<Project>(projectPath);

        await _importStreamStorage.LoadImportStreamsForProject(project);
        await _certificateStorage.LoadCertificatesForProject(project);

        return project;
    }

    public bool ProjectExists(string path)
    {
        var projectPath = ResolveProjectPath(path);

        return _fileService.Exists(projectPath);
    }

    public async Task StoreProject(Project proj)
    {
        // Prepare for saving (save things as their own file)
        await _importStreamStorage.PrepareImportStreamsForSave(proj.ImportStreams);
        // The prepare steps must finish before StoreAsJson so the project is written in its
        // prepared state. The clean-up steps run only after the write.
        await _certificateStorage.PrepareCertificatesForSave(proj.Certificates);

        // Store project
        await _fileService.StoreAsJson(proj);

        // Cleanup
        await _importStreamStorage.CleanUpImportStreamsAfterSave(proj.ImportStreams);
        await _certificateStorage.CleanUpCertificatesAfterSave(proj.Certificates);
    }

    public async Task<Project> CreateProject(string path)
    {
        var proj = new Project(path);

        // Writes the new project with the ".krproj" extension, the same extension that
        // ResolveProjectPath searches for.
        await _fileService.StoreAsJson(proj, ".krproj");

        return proj;
    }

    /// <summary>
    /// Looks only at the top level of path for ".krproj" files and returns the first one found.
    /// When none is found, path is returned unchanged.
    /// </summary>
    private string ResolveProjectPath(string path)
    {
        return _fileService
                .GetAllFilesByExtension(
                    path,
                    ".krproj",
                    System.IO.SearchOption.TopDirectoryOnly)
                .FirstOrDefault() ?? path;
    }
}
