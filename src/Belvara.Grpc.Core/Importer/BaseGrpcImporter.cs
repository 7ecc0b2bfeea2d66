/*
 * Loads protobuf file descriptor sets for an import stream and registers them with the shared
 * ProtoRegistryAccessor, then derives operation lists by comparing gRPC method full names. Import
 * renders the options and builds a versioned cache key from them. It then returns early if the
 * registry already holds this stream under the same key; otherwise it tries the cache service and,
 * failing that, fetches fresh descriptors, fixes their dependencies and stores them. Registering
 * the set and recording its key together let later calls detect that nothing changed.
 * BuildMissingOperations and GetUnimportedOperations read only the registry, so they reflect the
 * last completed Import.
 */
using System.Collections.Concurrent;
using System.IO;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using Belvara.Core.Api.Cache;
using Belvara.Core.Api.Importer;
using Belvara.Data.Api.Models;
using Belvara.Grpc.Data.Models;

namespace Belvara.Grpc.Core.Importer;

public abstract partial class BaseGrpcImporter<TOptions> : IImporter<TOptions, GrpcOperationDetail, GrpcRequest>
    where TOptions : new()
{
    // if the fetching logic has changed, bump this version
    private const string CacheKeyBaseVersionPrefix = "v1.";

    /// <summary>
    /// Excluded from missing operations so the server reflection streaming method is never proposed
    /// as a new operation.
    /// </summary>
    private static readonly IReadOnlySet<string> _missingOperationsIgnoredMethods = new HashSet<string>
    {
        "grpc.reflection.v1alpha.ServerReflection.ServerReflectionInfo",
    };

    /// <summary>
    /// Static, so it is shared by every importer instance with the same TOptions; it maps stream id
    /// to the key last loaded into the registry.
    /// </summary>
    private static readonly ConcurrentDictionary<Guid, string> LastImportedCacheKeyByImportStream = new();

    private readonly ProtoRegistryAccessor _protoRegistryAccessor;
    private readonly ICacheService _cache;

    protected BaseGrpcImporter(ProtoRegistryAccessor protoRegistryAccessor, ICacheService cache)
    {
        _protoRegistryAccessor = protoRegistryAccessor;
        _cache = cache;
    }

    public abstract string Name { get; }
    public abstract string? CacheType { get; }
    public string InvokerName => "grpc";
    public bool IsRequiredForInvocation => true;

    public async Task Import(IImportStream<TOptions> importStream, bool allowCache)
    {
        var options = await this.RenderOptions(importStream.Options);
        var cacheKey = this.BuildCacheKey(importStream, options);

        // Skips all work only when the in-process registry and key record agree; the persistent
        // cache is consulted below only if this check fails.
        if (allowCache && this.IsCacheUpToDate(importStream, cacheKey))
        {
            return;
        }

        // Null means caching is disallowed, CacheType is null, or there is no entry for this key.
        var set = await this.GetFromCache(cacheKey, allowCache);
        if (set == null)
        {
            set = await this.ImportFileDescriptors(options);

            // Runs before StoreInCache so the cached bytes are already fixed, because sets read
            // back from the cache skip this step.
            ProtoFileDescriptorDependencyTreeBuilder.FixDependencies(set);

            await this.StoreInCache(cacheKey, set);
        }

        _protoRegistryAccessor.SetDescriptors(importStream.Id, set);
        // Recorded only after SetDescriptors succeeds, so a failed import never leaves a key that
        // would make IsCacheUpToDate return true.
        LastImportedCacheKeyByImportStream[importStream.Id] = cacheKey;
    }

    public async Task<bool> IsCacheUpToDate(IImportStream<TOptions> importStream)
    {
        var options = await this.RenderOptions(importStream.Options);
        var cacheKey = this.BuildCacheKey(importStream, options);

        return this.IsCacheUpToDate(importStream, cacheKey);
    }

    public IEnumerable<(string OperationPath, string ImportId)> BuildMissingOperations(
        IImportStream<TOptions> importStream, IEnumerable<IOperationWithDetail<GrpcOperationDetail, GrpcRequest>> existingOperations)
    {
        var allMethodNames = _protoRegistryAccessor.GetMethodNamesForImportStream(importStream.Id);
        // Registered method names minus ignored and already existing ones remain; ExceptWith
        // mutates the set in place.
        allMethodNames.ExceptWith(_missingOperationsIgnoredMethods);

        var existingMethodNames = existingOperations.Select(o => o.Details.MethodFqn).ToHashSet();
        allMethodNames.ExceptWith(existingMethodNames);

        foreach (var methodName in allMethodNames)
        {
            // For example "pkg.Greeter.SayHello" becomes "pkg/Greeter/SayHello" where the
            // separator is '/', and the full name is the import id.
            var fileName = methodName
                .Replace('.', Path.DirectorySeparatorChar);

            yield return new(fileName, methodName);
        }
    }

    public IEnumerable<IOperation> GetUnimportedOperations(
        IImportStream<TOptions> importStream,
        IEnumerable<IOperationWithDetail<GrpcOperationDetail, GrpcRequest>> existingOperations)
    {
        // for each invocation on which importer...
        var importedMethods = _protoRegistryAccessor.GetMethodNamesForImportStream(importStream.Id);

        // ...get all operations that are not imported anymore
        var unimportedOperations = existingOperations.Where(x => !importedMethods.Contains(x.Details.MethodFqn));

        // Deferred: the filter runs when the caller enumerates, checking each operation's
        // MethodFqn against the registered names.
        return unimportedOperations;
    }

    /// <summary>
    /// Default returns options unchanged; the rendered value, not the raw one, feeds both the cache
    /// key and the fetch.
    /// </summary>
    protected virtual Task<TOptions> RenderOptions(TOptions options) => Task.FromResult(options);

    protected abstract string ComputeCacheKey(Guid importStreamId, TOptions options);

    private string BuildCacheKey(IImportStream<TOptions> importStream, TOptions renderedOptions)
    {
        // Changing the prefix changes every key, so entries stored under the old prefix are no
        // longer found.
        return CacheKeyBaseVersionPrefix + this.ComputeCacheKey(importStream.Id, renderedOptions);
    }

    private bool IsCacheUpToDate(IImportStream<TOptions> importStream, string cacheKey)
    {
        // All three must hold: descriptors registered for the stream, a recorded key, and that key
        // equal to the new one.
        return _protoRegistryAccessor.Contains(importStream.Id) &&
            LastImportedCacheKeyByImportStream.TryGetValue(importStream.Id, out var lastCacheKey) &&
            lastCacheKey == cacheKey;
    }

    private async Task<FileDescriptorSet?> GetFromCache(string cacheKey, bool allowCache)
    {
        if (!allowCache || this.CacheType == null)
        {
            return null;
        }

        var fileContent = await _cache.Get(this.CacheType, cacheKey);
        // Bytes are a serialized FileDescriptorSet, the inverse of ToByteArray in StoreInCache.
        return fileContent == null ? null : FileDescriptorSet.Parser.ParseFrom(fileContent);
    }

    private async Task StoreInCache(string cacheKey, FileDescriptorSet set)
    {
        // Without a CacheType nothing is persisted, so later imports fetch again unless the
        // in-process check succeeds.
        if (this.CacheType == null)
        {
            return;
        }

        await _cache.Store(this.CacheType, cacheKey, set.ToByteArray());
    }
}
