/*
 * Loads script modules and their TypeScript declarations over HTTP or HTTPS, resolving a module
 * name against the importing module's location or accepting it as an absolute URI. Module source
 * and declaration text are cached through ICacheService under separate cache types, keyed by
 * absolute URI. Each fetch checks the cache, takes a static lock shared by all instances, checks
 * again, then downloads and stores. A module's declaration location comes from the
 * x-typescript-types response header and is cached with the module. Failures are logged and
 * returned as null, not thrown.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Belvara.Common;
using Belvara.Core.Api.Cache;
using Belvara.Common.Extensions;
using Belvara.Core.Models.Scripting;
using Microsoft.Extensions.Logging;

namespace Belvara.Core.Scripting.ModuleResolver;

public class ScriptWebModuleResolver : IScriptModuleResolver
{
    private const string TypesUrlHeader = "x-typescript-types";
    internal const string CacheTypeModules = "core-scripting-web-modules";
    internal const string CacheTypeTypeDeclarations = "core-scripting-web-module-types";

    /// <summary>
    /// Static, so all resolver instances share them; each lock serialises every fetch of its kind,
    /// not just fetches of one URI.
    /// </summary>
    private static readonly SimpleLock ResolveLock = new();
    private static readonly SimpleLock ResolveTypesLock = new();

    private readonly HttpClient _client;
    private readonly ILogger<ScriptWebModuleResolver> _logger;
    private readonly ICacheService _cache;

    public ScriptWebModuleResolver(HttpClient client, ILogger<ScriptWebModuleResolver> logger, ICacheService cache)
    {
        _client = client;
        _logger = logger;
        _cache = cache;
    }

    public ScriptModuleResolverPriority Priority => ScriptModuleResolverPriority.Web;

    /// <summary>
    /// Without a source the name itself must be an absolute URI; with one it is combined with the
    /// source, and any result that is not http or https is declined with null.
    /// </summary>
    public async Task<ScriptModule?> ResolveModule(Uri? source, string name)
    {
        Uri? absoluteModuleUri = null;
        if (source == null && !Uri.TryCreate(name, UriKind.Absolute, out absoluteModuleUri)) return null;
        if (source != null && !source.TryCombine(name, out absoluteModuleUri)) return null;

        if (absoluteModuleUri is not { Scheme: "http" or "https" }) return null;

        return await Resolve(name, absoluteModuleUri);
    }

    /// <summary>
    /// Applies the same combination and scheme rule as ResolveTypes but fetches nothing.
    /// </summary>
    public string? ResolveAbsoluteTypesLocation(Uri moduleSource, string typesLocation)
    {
        if (moduleSource.TryCombine(typesLocation, out var typesUri) &&
            typesUri is { Scheme: "http" or "https" })
        {
            return typesUri.ToString();
        }

        return null;
    }

    public async Task<ScriptTypeDeclaration?> ResolveTypes(Uri source, string moduleName, string typesLocation,
        bool useModuleName)
    {
        if (!source.TryCombine(typesLocation, out var typesUri) ||
            typesUri is not { Scheme: "http" or "https" })
        {
            return null;
        }

        // The declaration is named either after the module or after the full types URI.
        var name = useModuleName ? moduleName : typesUri.ToString();

        // Cache hits return without taking the lock.
        var cachedDeclarations = await GetCachedTypeDeclarations(typesUri);
        if (cachedDeclarations != null)
        {
            return new ScriptTypeDeclaration(typesUri, name, ScriptTypeDeclarationType.Module, cachedDeclarations);
        }

        // The lock stays held until the method returns, including during the download.
        using var locker = await ResolveTypesLock.AcquireAsync();

        // test cache again, types might have been built while we waited on the lock
        cachedDeclarations = await GetCachedTypeDeclarations(typesUri);
        if (cachedDeclarations != null)
        {
            return new ScriptTypeDeclaration(typesUri, name, ScriptTypeDeclarationType.Module, cachedDeclarations);
        }

        _logger.LogInformation("resolving types {TypesUri}", typesUri);
        try
        {
            // GetStringAsync throws HttpRequestException on a non-success status, and timeouts
            // surface as TaskCanceledException, which the OperationCanceledException handler
            // catches.
            var contents = await _client.GetStringAsync(typesUri);
            // Only successful downloads are cached, so a failed fetch is tried again on the next
            // call.
            await StoreTypeDeclarations(typesUri, contents);

            return new ScriptTypeDeclaration(typesUri, name, ScriptTypeDeclarationType.Module, contents);
        }
        catch (HttpRequestException e)
        {
            _logger.LogError(e, "could not fetch types {Status} at {TypesUri}", e.StatusCode, typesUri);
            return null;
        }
        catch (OperationCanceledException e)
        {
            _logger.LogError(e, "fetching types timed out or was cancelled at {TypesUri}", typesUri);
            return null;
        }
    }

    private async Task<ScriptModule?> Resolve(string name, Uri moduleUri)
    {
        // test cache first, module might have already been built
        var module = await GetCachedScriptModule(moduleUri, name);
        if (module != null) return module;

        // The discard still holds the lock until the method returns.
        using var _ = await ResolveLock.AcquireAsync();

        // test cache again, module might have been built while we waited on the lock
        module = await GetCachedScriptModule(moduleUri, name);
        if (module != null) return module;
        _logger.LogInformation("resolving {Module}", moduleUri);
        
        try
        {
            using var response = await _client.GetAsync(moduleUri);
            // The error body is logged and nothing is cached.
            if (!response.IsSuccessStatusCode)
            {
                _logger.LogError("Could not fetch module {Module}: {Status} {Content}", moduleUri, response.StatusCode,
                    await response.Content.ReadAsStringAsync());
                return null;
            }

            // The header is optional; without it typeUrl stays null and the module is still
            // created.
            if (TryGetTypeUrl(response, out var typeUrl))
            {
                _logger.LogInformation("found types at {TypeUrl}", typeUrl!);
            }

            var content = await response.Content.ReadAsStringAsync();
            module = new(moduleUri, name, typeUrl, content);
            await StoreScriptModule(module);
            return module;
        }
        catch (Exception e)
        {
            _logger.LogError(e, "could not fetch module {ModuleName} at {ModuleUri}", name, moduleUri);
            return null;
        }
    }

    private bool TryGetTypeUrl(HttpResponseMessage response, [NotNullWhen(true)] out string? url)
    {
        // Only the first header value is used.
        if (response.Headers.TryGetValues(TypesUrlHeader, out var values) &&
            values.FirstOrDefault() is { } urlValue)
        {
            url = urlValue;
            return true;
        }

        url = null;
        return false;
    }

    private Task StoreScriptModule(ScriptModule module)
    {
        // The name is not stored; GetCachedScriptModule takes it from the caller, so different
        // names for one URI share one cache entry.
        var cacheModule = new ScriptCacheModule
        {
            Content = module.Content,
            TypeDeclarationLocation = module.TypeDeclarationLocation,
        };
        return _cache.Store(CacheTypeModules, module.Location.ToString(),
            JsonSerializer.SerializeToUtf8Bytes(cacheModule));
    }

    private async Task<ScriptModule?> GetCachedScriptModule(Uri moduleLocation, string name)
    {
        var moduleBytes = await _cache.Get(CacheTypeModules, moduleLocation.ToString());
        if (moduleBytes == null) return null;

        var cachedModule = JsonSerializer.Deserialize<ScriptCacheModule>(moduleBytes);

        // Deserialize returns null for a JSON null payload, which is treated as a cache miss.
        return cachedModule == null
            ? null
            : new ScriptModule(moduleLocation, name, cachedModule.TypeDeclarationLocation, cachedModule.Content);
    }

    private Task StoreTypeDeclarations(Uri uri, string content)
    {
        return _cache.Store(CacheTypeTypeDeclarations, uri.ToString(), Encoding.UTF8.GetBytes(content));
    }

    private async Task<string?> GetCachedTypeDeclarations(Uri uri)
    {
        var typeBytes = await _cache.Get(CacheTypeTypeDeclarations, uri.ToString());
        // Declaration text is stored as UTF-8 bytes and decoded the same way.
        return typeBytes == null ? null : Encoding.UTF8.GetString(typeBytes);
    }

    /// <summary>
    /// The cached JSON form of a module; its location is the cache key, so it is not serialized.
    /// </summary>
    private class ScriptCacheModule
    {
        public string? TypeDeclarationLocation { get; set; }
        public string Content { get; set; } = string.Empty;
    }
}
