/*
 * Collects type declarations for every module that a piece of script code imports, following
 * imports transitively. For each top-level import, resolvers are tried in ascending Priority
 * order, and the first one that resolves the module also handles everything that module imports.
 * For each module reached, its declaration file and the declarations that file references are
 * added to the found list. The visited set and the found list are instance state that each public
 * call clears, so the returned list is the same object and is emptied by the next call.
 */
using Belvara.Core.Models.Scripting;
using Belvara.Core.Models.StatusMessages;
using Belvara.Core.Resources;
using Belvara.Core.StatusMessages;

namespace Belvara.Core.Scripting.ModuleResolver;

public class ScriptModuleResolver
{
    private readonly IEnumerable<IScriptModuleResolver> _resolvers;
    private readonly StatusMessageService _statusMessageService;

    /// <summary>
    /// Holds both module locations and absolute type locations, so each is visited once per call
    /// and cycles end.
    /// </summary>
    private readonly HashSet<string> _resolvedImports = [];
    private readonly List<ScriptTypeDeclaration> _foundTypes = [];

    public ScriptModuleResolver(IEnumerable<IScriptModuleResolver> resolvers, StatusMessageService statusMessageService)
    {
        _statusMessageService = statusMessageService;
        _resolvers = resolvers.OrderBy(x => x.Priority).ToList();
    }

    public async Task<IEnumerable<ScriptTypeDeclaration>> ResolveRecursiveFromCode(string code)
    {
        _resolvedImports.Clear();
        _foundTypes.Clear();

        using InProgressStatusMessage statusMessage = _statusMessageService.InProgress(
            StatusMessageCategory.ResolvingScriptingModules,
            Strings.StatusMessage_Scripting_ResolvingModules_Running,
            Strings.StatusMessage_Scripting_ResolvingModules_Succeeded,
            Strings.StatusMessage_Scripting_ResolvingModules_Failed);

        foreach (string import in ScriptImportResolver.FindImports(code))
        {
            if (!_resolvedImports.Contains(import))
            {
                await ResolveRecursive(import);
            }
        }

        statusMessage.Success();
        return _foundTypes;
    }

    private async Task ResolveRecursive(string moduleName)
    {
        foreach (IScriptModuleResolver resolver in _resolvers)
        {
            // Top-level imports have no importing module, so resolvers get a null source.
            if (await ResolveRecursive(resolver, null!, moduleName))
            {
                return;
            }
        }
    }

    private async Task ResolveRecursiveFromCode(IScriptModuleResolver resolver, Uri source, string code)
    {
        foreach (string import in ScriptImportResolver.FindImports(code))
        {
            if (!_resolvedImports.Contains(import))
            {
                await ResolveRecursive(resolver, source, import);
            }
        }
    }

    private async Task<bool> ResolveRecursive(IScriptModuleResolver resolver, Uri source, string moduleName)
    {
        ScriptModule? module = await resolver.ResolveModule(source, moduleName);
        if (module == null)
        {
            return false;
        }

        // A location already visited returns true, which ends cycles and still counts as resolved,
        // so no other resolver is tried.
        if (!_resolvedImports.Add(module.Location.ToString()))
        {
            return true;
        }

        await ResolveTypes(resolver, module);
        // Nested imports are resolved relative to this module's location and only with the same
        // resolver.
        await ResolveRecursiveFromCode(resolver, module.Location, module.Content);
        return true;
    }

    private Task ResolveTypes(IScriptModuleResolver resolver, ScriptModule module)
    {
        return module.TypeDeclarationLocation != null
            ? ResolveTypes(resolver, module.Location, module.Name, module.TypeDeclarationLocation, true)
            : Task.CompletedTask;
    }

    private async Task ResolveTypes(
        IScriptModuleResolver resolver,
        Uri source,
        string moduleName,
        string typesLocation,
        bool useModuleName)
    {
        string? absTypeLocation = resolver.ResolveAbsoluteTypesLocation(source, typesLocation);
        // A location is marked visited only after a declaration is found, so a failed lookup is
        // not remembered.
        if (absTypeLocation == null || _resolvedImports.Contains(absTypeLocation))
        {
            return;
        }

        ScriptTypeDeclaration? typeDeclaration = await resolver.ResolveTypes(source, moduleName, typesLocation, useModuleName);
        if (typeDeclaration == null)
        {
            return;
        }

        _resolvedImports.Add(absTypeLocation);
        _foundTypes.Add(typeDeclaration);

        foreach (string import in ScriptImportResolver.FindImports(typeDeclaration.Content))
        {
            // Imports and reference paths inside the declaration are followed as further type
            // locations relative to it, and with useModuleName false they are named by the
            // resolver rather than by module.
            await ResolveTypes(resolver, typeDeclaration.Location, typeDeclaration.Name, import, false);
        }
    }
}
