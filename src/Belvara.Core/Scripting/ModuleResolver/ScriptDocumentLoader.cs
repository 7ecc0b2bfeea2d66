using Belvara.Core.Models.Scripting;
using Microsoft.ClearScript;
using Microsoft.Extensions.Logging;

namespace Belvara.Core.Scripting.ModuleResolver;

/// <summary>
/// Loads script modules for the engine by asking each resolver in turn, falling back to the default
/// loader, and caching every result by the importing document and specifier.
/// </summary>
public class ScriptDocumentLoader : DocumentLoader
{
    private readonly ILogger<ScriptDocumentLoader> _logger;
    private readonly List<IScriptModuleResolver> _resolvers;

    /// <summary>
    /// Keyed by the importing source's Uri together with the specifier, so the same specifier
    /// imported from different folders loads its own document; a resolved module is also kept under
    /// its location, so one file stays one document.
    /// </summary>
    private readonly Dictionary<string, Document> _documentCache = new();

    public ScriptDocumentLoader(ILogger<ScriptDocumentLoader> logger, IEnumerable<IScriptModuleResolver> resolvers)
    {
        _logger = logger;
        // Resolvers are asked in ascending Priority order and the first non-null module wins.
        _resolvers = resolvers.OrderBy(x => x.Priority)
            .ToList();
    }

    public override async Task<Document> LoadDocumentAsync(
        DocumentSettings settings,
        DocumentInfo? sourceInfo,
        string specifier,
        DocumentCategory category,
        DocumentContextCallback contextCallback)
    {
        if (_documentCache.TryGetValue(CacheKey(sourceInfo, specifier), out Document? cachedDocument))
        {
            _logger.LogDebug("found script module {Specifier} in cache", specifier);
            return cachedDocument;
        }

        Document document = await LoadDocumentOrFallback(
            settings,
            sourceInfo,
            specifier,
            category,
            contextCallback);
        // Covers the resolver path; the fallback path also stores its result in
        // GetDefaultDocument, so this write repeats that one.
        _documentCache[CacheKey(sourceInfo, specifier)] = document;
        return document;
    }

    private static string CacheKey(DocumentInfo? sourceInfo, string specifier)
    {
        return $"{sourceInfo?.Uri}\n{specifier}";
    }

    private async Task<Document> LoadDocumentOrFallback(
        DocumentSettings settings,
        DocumentInfo? sourceInfo,
        string specifier,
        DocumentCategory category,
        DocumentContextCallback contextCallback)
    {
        // A null source, as with a top-level script, is passed on as a null Uri so resolvers can
        // choose their own base folder.
        ScriptModule? module = await LoadModule(sourceInfo?.Uri, specifier);
        if (module == null)
        {
            _logger.LogInformation(
                "script module {Specifier} not found, falling back to default loader",
                specifier);
            return await GetDefaultDocument(
                settings,
                sourceInfo,
                specifier,
                category,
                contextCallback);
        }

        // A module reached through other specifiers or folders reuses its document, so the engine
        // evaluates it once.
        if (_documentCache.TryGetValue(module.Location.ToString(), out Document? loadedDocument))
        {
            return loadedDocument;
        }

        DocumentInfo documentInfo = new(module.Location)
        {
            Category = category,
            ContextCallback = contextCallback,
        };
        // Lets the settings adjust the document info before the document is built, as the default
        // loader would allow.
        settings.LoadCallback?.Invoke(ref documentInfo);

        return _documentCache[module.Location.ToString()] = new StringDocument(documentInfo, module.Content);
    }

    private async Task<ScriptModule?> LoadModule(Uri? source, string specifier)
    {
        foreach (IScriptModuleResolver scriptModuleResolver in _resolvers)
        {
            ScriptModule? module = await scriptModuleResolver.ResolveModule(source, specifier);
            if (module != null)
            {
                return module;
            }
        }

        return null;
    }

    private async Task<Document> GetDefaultDocument(
        DocumentSettings settings,
        DocumentInfo? sourceInfo,
        string specifier,
        DocumentCategory category,
        DocumentContextCallback contextCallback)
    {
        Document document = await Default.LoadDocumentAsync(
            settings,
            sourceInfo,
            specifier,
            category,
            contextCallback);
        _documentCache[CacheKey(sourceInfo, specifier)] = document;
        return document;
    }
}
