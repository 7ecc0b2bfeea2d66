/*
 * Runs a named importer on a file and writes its result into the active project in a fixed order:
 * environments, then auth configs, then the operation tree. Environment and auth names are made
 * unique against the ones that already exist before they are added. Before operations are written,
 * an auth ID shared by all children of a directory is moved up onto that directory. The tree is
 * then walked recursively to create directories, save directory auth settings and create
 * operations, and each path is checked to stay inside the project. Any failure after the importer
 * lookup is wrapped in ProjectImportException.
 */
using System.Globalization;
using Belvara.Core.Api.Projects;
using Belvara.Core.Auth;
using Belvara.Core.DirectorySettings;
using Belvara.Core.Environments;
using Belvara.Core.Operations;
using Belvara.Core.Utils;
using Belvara.Data.Api.Extensions;
using Belvara.Data.Api.Models;
using Belvara.Data.Models;
using Belvara.Importer.Api;
using Belvara.Importer.Api.Models;
using Belvara.Importer.Exceptions;
using Belvara.Importer.Resources;

namespace Belvara.Importer;

public class ProjectImporter
{
    private readonly EnvironmentService _environmentService;
    private readonly AuthService _authService;
    private readonly OperationService _operationService;
    private readonly DirectorySettingsService _directorySettingsService;
    private readonly IProjectAccessor _projectAccessor;
    private readonly OperationDirectoryService _operationDirectoryService;
    /// <summary>
    /// Keyed by each importer's Name; ToDictionary throws if two registered importers share a name,
    /// so names must be distinct.
    /// </summary>
    private readonly Dictionary<string, IProjectImporter> _importersByName;

    public ProjectImporter(
        IEnumerable<IProjectImporter> importers,
        EnvironmentService environmentService,
        AuthService authService,
        OperationService operationService,
        DirectorySettingsService directorySettingsService,
        IProjectAccessor projectAccessor,
        OperationDirectoryService operationDirectoryService)
    {
        _environmentService = environmentService;
        _authService = authService;
        _operationService = operationService;
        _directorySettingsService = directorySettingsService;
        _projectAccessor = projectAccessor;
        _operationDirectoryService = operationDirectoryService;
        _importersByName = importers.ToDictionary(x => x.Name);
    }

    public IEnumerable<IProjectImporter> GetImporters() => _importersByName.Values;

    /// <summary>
    /// Returns a localized summary built from the operation, environment and auth counts. An
    /// unknown importer name throws InvalidOperationException unwrapped, because the lookup sits
    /// before the try block.
    /// </summary>
    public async Task<string> Import(string importerName, string filePath)
    {
        if (!_importersByName.TryGetValue(importerName, out var importer))
        {
            throw new InvalidOperationException($"Unrecognized importer name: {importerName}");
        }

        try
        {
            var importResult = await importer.Import(filePath);
            await ImportEnvironments(importResult);
            await ImportAuthConfigs(importResult);
            var operationCount = await ImportOperations(importResult);

            return string.Format(
                CultureInfo.InvariantCulture,
                Strings.Import_Result,
                operationCount,
                importResult.Environments.Count,
                importResult.AuthConfigs.Count);
        }
        catch (Exception ex)
        {
            // Everything inside the try, including out-of-project path errors, surfaces here with
            // the original exception as the inner one.
            throw new ProjectImportException(importerName, ex);
        }
    }

    private async Task ImportEnvironments(ProjectImportResult importResult)
    {
        if (importResult.Environments.Count == 0)
        {
            return;
        }

        var existingEnvs = _environmentService
            .GetEnvironments()
            .Select(e => e.Name)
            .ToHashSet();

        foreach (var newEnv in importResult.Environments)
        {
            // The set grows with each added name, so two imported environments with the same name
            // are also kept apart from each other.
            newEnv.Name = UniqueNameGenerator.GenerateUniqueName(newEnv.Name, existingEnvs);
            await _environmentService.AddEnvironment(newEnv);
            existingEnvs.Add(newEnv.Name);
        }
    }

    private async Task ImportAuthConfigs(ProjectImportResult importResult)
    {
        if (importResult.AuthConfigs.Count == 0)
        {
            return;
        }

        var existingAuths = _authService
            .GetAuths()
            .Select(e => e.Name)
            .ToHashSet();

        foreach (var newAuth in importResult.AuthConfigs)
        {
            // Same scheme as environments: each name is made unique against existing auths and
            // against those already added in this loop.
            newAuth.Name = UniqueNameGenerator.GenerateUniqueName(newAuth.Name, existingAuths);
            await _authService.AddAuth(newAuth);
            existingAuths.Add(newAuth.Name);
        }
    }

    private async Task<int> ImportOperations(ProjectImportResult importResult)
    {
        // With no root directory no operations are written, but the summary still counts the
        // environments and auths.
        if (importResult.RootDirectory is null)
        {
            return 0;
        }

        // Must run before ImportDirectory, which saves a directory setting for every AuthId that
        // is still non-null after hoisting.
        SimplifyAuthentications(importResult.RootDirectory);

        return await ImportDirectory(importResult.RootDirectory);
    }

    /// <summary>
    /// Recurses first, so each subdirectory has already hoisted its own auth before this level
    /// compares them. Example: operations A and B both have AuthId 5, there is one empty
    /// subdirectory with no auth, and the parent AuthId is null. The parent becomes 5, and A, B and
    /// the subdirectory become null. If one operation had 6, or the parent already had 7, nothing
    /// changes at this level.
    /// </summary>
    private void SimplifyAuthentications(DirectoryImport directory)
    {
        foreach (var subDirectory in directory.Directories)
        {
            SimplifyAuthentications(subDirectory);
        }

        // Takes the first operation's AuthId; if there are no operations or that AuthId is null,
        // it takes the first subdirectory's.
        var firstAuthId = directory.Operations.FirstOrDefault()?.AuthId
            ?? directory.Directories.FirstOrDefault()?.AuthId;

        if (firstAuthId is null)
        {
            return;
        }

        var allChildrenHaveSameAuthentication = directory.Operations.All(o => o.AuthId == firstAuthId)
            && directory.Directories.All(d => d.AuthId == firstAuthId || (d.AuthId is null && d.Operations.Count == 0 && d.Directories.Count == 0));

        if (!allChildrenHaveSameAuthentication)
        {
            return;
        }

        var allHierarchyHaveSameAuth = directory.AuthId is null || directory.AuthId == firstAuthId;

        if (!allHierarchyHaveSameAuth)
        {
            return;
        }

        directory.AuthId = firstAuthId;
        foreach (var subDirectory in directory.Directories)
        {
            subDirectory.AuthId = null;
        }

        foreach (var operation in directory.Operations)
        {
            operation.AuthId = null;
        }
    }

    /// <summary>
    /// A null relativePath means the project root: no directory is created and settings go to the
    /// project directory itself. Returns the operation count of the whole subtree, so two root
    /// operations plus a subdirectory holding three gives 5.
    /// </summary>
    private async Task<int> ImportDirectory(DirectoryImport directory, string relativePath = null)
    {
        var operationCount = 0;

        if (relativePath is not null)
        {
            // Creates the directory chain for this path before any settings or operations are
            // written under it.
            _operationDirectoryService.CreateMissingOperationDirectories(relativePath);
        }

        if (directory.AuthId is not null)
        {
            var absolutePath = relativePath == null ? _projectAccessor.ActiveProject.GetDirectoryName() : _projectAccessor.ActiveProject.ToAbsPath(relativePath);
            var settings = await _directorySettingsService.GetSettings(absolutePath);
            // Only the AuthId of the loaded settings is overwritten; the other settings are saved
            // back as they were read.
            settings.AuthId = directory.AuthId.Value;
            await _directorySettingsService.SaveSettings(absolutePath, settings);
        }

        foreach (var subDirectory in directory.Directories)
        {
            var subDirectoryPath = relativePath == null ? subDirectory.Name : Path.Join(relativePath, subDirectory.Name);
            // Directory and operation names come from the imported file, so each joined path is
            // checked before anything is created under it.
            EnsureInsideProject(subDirectoryPath);
            operationCount += await ImportDirectory(subDirectory, subDirectoryPath);
        }

        foreach (var operation in directory.Operations)
        {
            var operationRelativePath = relativePath is null ? operation.Name : Path.Join(relativePath, operation.Name);
            EnsureInsideProject(operationRelativePath);
            await _operationService.CreateOperation(operation, operationRelativePath);
            operationCount++;
        }

        return operationCount;
    }

    private void EnsureInsideProject(string relativePath)
    {
        // GetFullPath collapses '..' segments, so a name like '../x' resolves above the project
        // and gives a relative path starting with '..'. A rooted result covers a target on a
        // different drive, where GetRelativePath returns the absolute path. The separator in the
        // prefix check keeps a name like '..foo' allowed.
        var projectDirectory = Path.GetFullPath(_projectAccessor.ActiveProject.GetDirectoryName());
        var fullPath = Path.GetFullPath(_projectAccessor.ActiveProject.ToAbsPath(relativePath));
        var pathFromProject = Path.GetRelativePath(projectDirectory, fullPath);
        if (pathFromProject == ".."
            || pathFromProject.StartsWith(".." + Path.DirectorySeparatorChar, StringComparison.Ordinal)
            || Path.IsPathRooted(pathFromProject))
        {
            throw new InvalidOperationException($"Imported path is outside of the project directory: {relativePath}");
        }
    }
}
