/*
 * Imports an OpenAPI document for an import stream, caches it in serialized form and registers its
 * operations so they can be compared with a project's existing operations. Import renders the
 * options and derives a cache key from them. It returns early when the registry already holds the
 * stream and the key matches the last one recorded. Otherwise it reads the cached bytes, or calls
 * the subclass's ImportOpenApiDocument and stores the result. BuildMissingOperations and
 * GetUnimportedOperations read from the registry, so they see operations only after Import has run
 * for that stream.
 */
using System.Collections.Concurrent;
using Belvara.Common.Cryptography;
using Belvara.Common.Extensions;
using Belvara.Core.Api.Cache;
using Belvara.Core.Api.Importer;
using Belvara.Data.Api.FileSystem;
using Belvara.Data.Api.Models;
using Belvara.Rest.Core.Models;
using Belvara.Rest.Data.Models;
using Microsoft.IO;
using Microsoft.OpenApi.Readers;
using Microsoft.OpenApi.Writers;
using System.IO.Abstractions;
using Microsoft.OpenApi.Models;

namespace Belvara.Rest.Core.Importer;

public abstract class BaseOpenApiImporter<TOptions> : IImporter<TOptions, RestOperationDetail, RestRequest>
    where TOptions : new()
{
    private readonly ICacheService _cacheService;
    private readonly RestRegistryAccessor _restRegistryAccessor;
    private readonly IPathProvider _pathProvider;
    private readonly RecyclableMemoryStreamManager _memoryStreamPool;
    /// <summary>
    /// Static, so one dictionary is shared by every instance with the same TOptions. It maps a
    /// stream id to the cache key whose document is currently in the registry for that stream.
    /// </summary>
    private static readonly ConcurrentDictionary<Guid, string> LastImportedCacheKeyByImportStreamId = new();

    /// <summary>
    /// Used only to parse cached bytes back into a document.
    /// </summary>
    private readonly OpenApiStreamReader _openApiReader = new();

    protected BaseOpenApiImporter(
        ICacheService cacheService,
        RestRegistryAccessor restRegistryAccessor,
        IPathProvider pathProvider,
        RecyclableMemoryStreamManager memoryStreamPool,
        IFileSystem fileSystem)
    {
        _cacheService = cacheService;
        _restRegistryAccessor = restRegistryAccessor;
        _pathProvider = pathProvider;
        _memoryStreamPool = memoryStreamPool;
        FileSystem = fileSystem;
    }

    protected IFileSystem FileSystem { get; }

    public abstract string Name { get; }
    public string InvokerName => "rest";
    public abstract string CacheType { get; }

    protected abstract Task<OpenApiDocument?> ImportOpenApiDocument(TOptions options);
    /// <summary>
    /// An equal key for a stream already in the registry makes Import skip all work, so the key
    /// alone decides when a re-import happens.
    /// </summary>
    protected abstract string ComputeCacheKey(Guid importStreamId, TOptions options);

    public async Task Import(IImportStream<TOptions> importStream, bool allowCache)
    {
        // Options are rendered before hashing, so the key reflects rendered values such as an
        // expanded path rather than the raw template.
        var renderedOptions = await RenderOptions(importStream.Options);
        var cacheKey = ComputeCacheKey(importStream.Id, renderedOptions);

        if (allowCache && IsCacheUpToDate(importStream, cacheKey))
        {
            return;
        }

        // With allowCache false this returns null, forcing a fresh import whose result still
        // overwrites the cache entry.
        var openApiDoc = await GetFromCache(cacheKey, allowCache);
        if (openApiDoc == null)
        {
            openApiDoc = await ImportOpenApiDocument(renderedOptions);
            await StoreInCache(cacheKey, openApiDoc!);
        }

        // The key is recorded before the registry is updated, and IsCacheUpToDate needs both to
        // hold.
        LastImportedCacheKeyByImportStreamId[importStream.Id] = cacheKey;
        _restRegistryAccessor.SetOperations(importStream.Id, openApiDoc);
    }

    public async Task<bool> IsCacheUpToDate(IImportStream<TOptions> importStream)
    {
        var renderedOptions = await RenderOptions(importStream.Options);
        var cacheKey = ComputeCacheKey(importStream.Id, renderedOptions);
        return IsCacheUpToDate(importStream, cacheKey);
    }

    /// <summary>
    /// An iterator: nothing runs, including the registry read, until the result is enumerated.
    /// </summary>
    public IEnumerable<(string OperationPath, string ImportId)> BuildMissingOperations(
        IImportStream<TOptions> importStream,
        IEnumerable<IOperationWithDetail<RestOperationDetail, RestRequest>> existingOperations)
    {
        // Operations without an imported id are dropped, so they never count as already present.
        var existingImportIds = existingOperations
            .Select(o => o.Details.ImportedOperationId)
            .WhereNotNull()
            .ToHashSet();

        var importedOperations = _restRegistryAccessor.GetOperationsForImportStream(importStream.Id);

        foreach (var operation in importedOperations)
        {
            if (!existingImportIds.Contains(operation.ImportId))
            {
                var path = GenerateOperationPath(operation);
                yield return (path, operation.ImportId);
            }
        }
    }

    public IEnumerable<IOperation> GetUnimportedOperations(
        IImportStream<TOptions> importStream,
        IEnumerable<IOperationWithDetail<RestOperationDetail, RestRequest>> existingOperations)
    {
        var importStreamOps = _restRegistryAccessor
            .GetOperationsForImportStream(importStream.Id)
            .Select(o => o.ImportId)
            .WhereNotNull()
            .ToHashSet();

        // Keeps existing operations that came from an import but whose id no longer appears among
        // the stream's registered operations, such as an endpoint removed from the document.
        return existingOperations
            .Where(x => x.Details.ImportedOperationId != null && !importStreamOps.Contains(x.Details.ImportedOperationId));
    }

    /// <summary>
    /// By default the options pass through unchanged.
    /// </summary>
    protected virtual Task<TOptions> RenderOptions(TOptions options) => Task.FromResult(options);

    /// <summary>
    /// False when the registry lacks the stream, or when this process has not imported it yet,
    /// since the dictionary lives only in memory.
    /// </summary>
    private bool IsCacheUpToDate(IImportStream<TOptions> importStream, string cacheKey)
    {
        return _restRegistryAccessor.Contains(importStream.Id)
               && LastImportedCacheKeyByImportStreamId.TryGetValue(importStream.Id, out var lastImportedCacheKey)
               && lastImportedCacheKey == cacheKey;
    }

    private async Task<OpenApiDocument?> GetFromCache(string cacheKey, bool allowCache)
    {
        if (!allowCache)
        {
            return null;
        }

        var bytes = await _cacheService.Get(CacheType, cacheKey);

        if (bytes == null)
        {
            return null;
        }

        await using var ms = _memoryStreamPool.GetStream(bytes);
        var readResult = await _openApiReader.ReadAsync(ms);
        return readResult.OpenApiDocument;
    }

    private async Task StoreInCache(string cacheKey, OpenApiDocument openApiDoc)
    {
        await using var ms = _memoryStreamPool.GetStream();
        await using var sw = new StreamWriter(ms);
        var writer = new OpenApiJsonWriter(sw);
        // Written as OpenAPI v3 JSON, which is the form GetFromCache parses back.
        openApiDoc.SerializeAsV3(writer);

        // The StreamWriter buffers text, so it must be flushed before ToArray or the bytes come
        // out incomplete.
        await sw.FlushAsync();
        var openApiDocumentBytes = ms.ToArray();

        await _cacheService.Store(CacheType, cacheKey, openApiDocumentBytes);
    }

    private string GenerateOperationPath(ImportedRestOperation operation)
    {
        // Example: "/pets/list" with GET splits into ["pets", "list"] and becomes "pets" joined
        // with "GET list". Path "/" has no parts and yields just "GET".
        var parts = operation.HttpPath.Split('/', StringSplitOptions.RemoveEmptyEntries);

        for (var i = 0; i < parts.Length; i++)
        {
            parts[i] = _pathProvider.ReplaceInvalidFileNameCharacters(parts[i], '_');
        }

        return parts.Length == 0
            ? operation.HttpMethod
            : Path.Join(Path.Join(parts[..^1]), operation.HttpMethod + " " + parts[^1]);
    }
}
