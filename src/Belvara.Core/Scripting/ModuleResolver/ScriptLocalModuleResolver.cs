/*
 * Resolves module specifiers to script files and type declaration files on the local file system,
 * searching upward from the importing file's folder. ResolveModule finds the script through
 * GetScriptFile and, when no types came with it, looks for a matching @types package through
 * TryFindTypeModule, then reads the script text into a ScriptModule. Both searches go through
 * BubbleUpDirectories, which runs a per-folder check from a start folder up to the root and stops
 * at the first hit. ResolveTypes reads a declaration file by its path, and
 * ResolveAbsoluteTypesLocation hands paths back unchanged, so type locations here are plain file
 * paths.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO.Abstractions;
using System.Text.Json;
using Belvara.Core.Models.Scripting;
using Belvara.Core.Projects;
using Belvara.Data.Api.Extensions;
using Microsoft.Extensions.Logging;

namespace Belvara.Core.Scripting.ModuleResolver;

public class ScriptLocalModuleResolver : IScriptModuleResolver
{
    private const string TypesModuleNamePrefix = "@types/";

    private const string NodeModules = "node_modules";
    private const string PackageJson = "package.json";
    private const string DefaultScriptFileName = "index.js";

    private const string JsExtension = ".js";

    private readonly IFileSystem _fileSystem;
    private readonly ProjectAccessor _projectAccessor;
    private readonly ILogger<ScriptLocalModuleResolver> _logger;

    public ScriptLocalModuleResolver(IFileSystem fileSystem, ProjectAccessor projectAccessor, ILogger<ScriptLocalModuleResolver> logger)
    {
        _fileSystem = fileSystem;
        _projectAccessor = projectAccessor;
        _logger = logger;
    }

    public ScriptModuleResolverPriority Priority => ScriptModuleResolverPriority.Local;

    public async Task<ScriptModule?> ResolveModule(Uri? source, string module)
    {
        (string scriptFile, string? typesFile)? result = await GetScriptFile(source, module);
        // A null result means no folder from the start folder up to the root held the module.
        if (result is not var (scriptFile, typesFile))
        {
            return null;
        }

        // Types named by the module's own package.json win; only when there are none is an @types
        // package searched, again from the importing file's folder upward.
        typesFile ??= await TryFindTypeModule(source, module);

        string content = await _fileSystem.File.ReadAllTextAsync(scriptFile);

        // The location is the full path of the script file, so the same file reached through
        // different specifiers gives the same Uri.
        return new(new(scriptFile, UriKind.Absolute), module, typesFile, content);
    }

    public string? ResolveAbsoluteTypesLocation(Uri? moduleSource, string typesLocation) => typesLocation;

    public async Task<ScriptTypeDeclaration?> ResolveTypes(
        Uri? source,
        string moduleName,
        string typesLocation,
        bool useModuleName)
    {
        // A missing file gives null rather than an exception.
        if (!_fileSystem.File.Exists(typesLocation))
        {
            return null;
        }

        try
        {
            string content = await _fileSystem.File.ReadAllTextAsync(typesLocation);
            // With useModuleName the declaration is named after the module; otherwise its own path
            // serves as the name.
            return new(
                new(typesLocation, UriKind.Absolute),
                useModuleName ? moduleName : typesLocation,
                ScriptTypeDeclarationType.Module,
                content);
        }
        catch (Exception e)
        {
            _logger.LogError(
                e,
                "Could not resolve type declarations for {TypesLocation}@{ModuleName}, {Source}",
                typesLocation,
                moduleName,
                source);
            return null;
        }
    }

    /// <summary>
    /// In each folder a package.json for the specifier wins over plain files; then the specifier is
    /// tried as a file, with .js added, and as a folder holding index.js. E.g. "utils" imported
    /// from /proj/src/a.js checks /proj/src/utils/package.json,
    /// /proj/src/node_modules/utils/package.json, /proj/src/utils, /proj/src/utils.js and
    /// /proj/src/utils/index.js, then the same under /proj.
    /// </summary>
    private Task<(string scriptFile, string? typesFile)?> GetScriptFile(Uri? source, string module)
        => BubbleUpDirectories<(string scriptFile, string? typesFile)?>(GetDirectory(source), async dir =>
        {
            NpmPackage? npmPackage = await TryFindNpmPackage(dir, module);
            // A package whose entry file is missing does not end the search; the plain-file checks
            // below still run in this folder.
            if (npmPackage != null && TryGetFilesFromNpmPackage(npmPackage, out string? scriptFile, out string? typesFile))
            {
                return (scriptFile, typesFile);
            }

            string? found = GetFullPathIfFileExists(_fileSystem.Path.Join(dir.FullName, module))
                            ?? GetFullPathIfFileExists(_fileSystem.Path.Join(dir.FullName, module + JsExtension))
                            ?? GetFullPathIfFileExists(_fileSystem.Path.Join(dir.FullName, module, DefaultScriptFileName));

            if (found != null)
            {
                return (found, null);
            }

            return null;
        });

    private Task<string?> TryFindTypeModule(Uri? source, string moduleName)
    {
        // E.g. module "lodash" becomes the package name "@types/lodash", so each folder is checked
        // for @types/lodash/package.json and node_modules/@types/lodash/package.json.
        string typesModuleName = TypesModuleNamePrefix + moduleName;
        return BubbleUpDirectories<string?>(GetDirectory(source), async dir =>
        {
            NpmPackage? npmPackage = await TryFindNpmPackage(dir, typesModuleName);
            // A package without an existing types file does not stop the walk; the parent folder
            // is tried next.
            if (npmPackage != null)
            {
                string? file = TryGetTypesFileFromNpmPackage(npmPackage);
                if (file != null)
                {
                    return file;
                }
            }

            return null;
        });
    }

    private async Task<NpmPackage?> TryFindNpmPackage(IDirectoryInfo dir, string specifier)
    {
        // The specifier is first tried as a folder directly under dir, then as a package inside
        // dir's node_modules.
        string? pkgFile = GetFullPathIfFileExists(dir.FullName, specifier, PackageJson)
                          ?? GetFullPathIfFileExists(dir.FullName, NodeModules, specifier, PackageJson);

        if (pkgFile == null)
        {
            return null;
        }

        NpmPackage? pkg = await ReadNpmPackageJson(pkgFile);
        if (pkg == null)
        {
            return null;
        }

        // The package keeps the location of the package.json it was read from.
        pkg.Path = pkgFile;
        return pkg;
    }

    private bool TryGetFilesFromNpmPackage(NpmPackage pkg, [NotNullWhen(true)] out string? scriptFile, out string? typesFile)
    {
        // The module entry is preferred over main.
        string moduleEntryFileSpecifier = pkg.Module ?? pkg.Main;
        scriptFile = _fileSystem.Path.GetFullPath(_fileSystem.Path.Join(pkg.GetDirectoryName(), moduleEntryFileSpecifier));
        typesFile = TryGetTypesFileFromNpmPackage(pkg);

        // True only when the entry file exists; typesFile may still be null.
        return _fileSystem.File.Exists(scriptFile);
    }

    private string? TryGetTypesFileFromNpmPackage(NpmPackage pkg)
    {
        // types is preferred over typings, and the path counts only if that file exists.
        string? typesEntryFileSpecifier = pkg.Types ?? pkg.Typings;
        typesEntryFileSpecifier = _fileSystem.Path.GetFullPath(_fileSystem.Path.Join(pkg.GetDirectoryName(), typesEntryFileSpecifier));
        return _fileSystem.File.Exists(typesEntryFileSpecifier) ? typesEntryFileSpecifier : null;
    }

    private async Task<NpmPackage?> ReadNpmPackageJson(string location)
    {
        await using Stream reader = _fileSystem.File.OpenRead(location);
        return await JsonSerializer.DeserializeAsync<NpmPackage>(reader);
    }

    private string? GetFullPathIfFileExists(params string[] pathParts)
    {
        string filePath = _fileSystem.Path.Join(pathParts);
        return _fileSystem.File.Exists(filePath) ? _fileSystem.Path.GetFullPath(filePath) : null;
    }

    private string GetDirectory(Uri? source)
    {
        // With no source, or a source that is not an existing file, the search starts in the
        // active project's folder.
        string? filePath = source?.LocalPath;
        if (_fileSystem.File.Exists(filePath))
        {
            string? directory = _fileSystem.Path.GetDirectoryName(filePath);
            if (directory != null)
            {
                return directory;
            }
        }

        return _projectAccessor.ActiveProject!.GetDirectoryName();
    }

    private async Task<T?> BubbleUpDirectories<T>(string dirPath, Func<IDirectoryInfo, Task<T?>> processor)
    {
        IDirectoryInfo? dir = _fileSystem.DirectoryInfo.New(dirPath);
        while (dir != null)
        {
            // The first non-null result ends the walk; at the root Parent is null and default is
            // returned.
            T? res = await processor(dir);
            if (res != null)
            {
                return res;
            }

            dir = dir.Parent;
        }

        return default;
    }
}
