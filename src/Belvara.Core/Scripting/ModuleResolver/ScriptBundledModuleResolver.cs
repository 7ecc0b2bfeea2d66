using Belvara.Common.Utils;
using Belvara.Core.Models.Scripting;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Belvara.Core.Scripting.ModuleResolver;

public class ScriptBundledModuleResolver : IScriptModuleResolver
{
    private const string JsExt = ".js";
    private const string TypesExt = ".d.ts";
    private const string BundledUriPrefix = "inmemory://";

    /// <summary>
    /// Normalized the same way as every lookup name, so that Exists compares names in one form.
    /// </summary>
    private static readonly string ResourceNamePrefix = Path.Join("Scripting", "Bundled", "dist").NormalizePathSeparators();
    /// <summary>
    /// Collected once per type, so Exists is a set lookup and no stream is opened for a name that
    /// is not embedded.
    /// </summary>
    private static readonly ISet<string> ResourceNames = typeof(ScriptBundledModuleResolver)
        .Assembly
        .GetManifestResourceNames()
        .Where(x => x.StartsWith(ResourceNamePrefix, StringComparison.Ordinal))
        .ToHashSet();

    public ScriptModuleResolverPriority Priority => ScriptModuleResolverPriority.Bundled;

    public async Task<ScriptModule?> ResolveModule(Uri location, string name)
    {
        // For name "utils" this joins the prefix with "utils.js", and the module's types location
        // becomes "utils.d.ts", which stays relative until ResolveTypes or
        // ResolveAbsoluteTypesLocation joins it to the prefix.
        var resourceName = Path.Join(ResourceNamePrefix, name + JsExt).NormalizePathSeparators();
        if (!this.Exists(resourceName)) return null;

        var code = await this.ReadResource(resourceName);
        return new ScriptModule(this.ResourceNameToUri(resourceName), name, name + TypesExt, code);
    }

    public string ResolveAbsoluteTypesLocation(Uri moduleSource, string typesLocation)
        => Path.Join(ResourceNamePrefix, typesLocation).NormalizePathSeparators();

    public async Task<ScriptTypeDeclaration?> ResolveTypes(Uri source, string moduleName, string typesLocation, bool useModuleName)
    {
        var resourceName = Path.Join(ResourceNamePrefix, typesLocation).NormalizePathSeparators();
        if (!this.Exists(resourceName)) return null;

        var uri = this.ResourceNameToUri(resourceName);
        // useModuleName chooses whether the declaration is registered under the module's name or
        // under its file location.
        var name = useModuleName ? moduleName : typesLocation;

        var read = await this.ReadResource(resourceName);
        return new(uri, name, ScriptTypeDeclarationType.Module, read);
    }

    private async Task<string> ReadResource(string name)
    {
        await using var scriptStream = typeof(ScriptBundledModuleResolver).Assembly.GetManifestResourceStream(name)
            ?? throw new InvalidOperationException($"script {name} not found...");

        using var reader = new StreamReader(scriptStream);
        return await reader.ReadToEndAsync();
    }

    private bool Exists(string name) => ResourceNames.Contains(name);

    private Uri ResourceNameToUri(string resourceName)
        => new($"{BundledUriPrefix}{resourceName.Replace('\\', '/')}");
}
