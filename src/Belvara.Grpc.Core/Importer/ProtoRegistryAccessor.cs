/*
 * Keeps one ImporterProtoRegistry per import stream id and answers descriptor and method lookups
 * against it. A registry is created the first time descriptors are set for a stream. It is dropped
 * when the stream is removed directly or when ImportStreamEvents reports the stream deleted.
 * Lookups for unknown streams return empty results or false rather than throwing, except
 * FindMethod.
 */
using System.Diagnostics.CodeAnalysis;
using Google.Protobuf.Reflection;
using Belvara.Grpc.Core.Exceptions;
using Belvara.Grpc.Data.Events;

namespace Belvara.Grpc.Core.Importer;

public sealed class ProtoRegistryAccessor
{
    /// <summary>
    /// Keyed by import stream id. Entries are added only by SetDescriptors and removed by Remove.
    /// </summary>
    private readonly Dictionary<Guid, ImporterProtoRegistry> _protoRegistriesByImportStream = [];

    public ProtoRegistryAccessor(ImportStreamEvents importStreamEvents)
    {
        // Subscribing here ties each registry's lifetime to the stream's deletion event.
        importStreamEvents.ImportStreamDeleted += ImportStreamDeleted;
    }

    internal void SetDescriptors(Guid importStreamId, FileDescriptorSet descriptors)
    {
        if (!_protoRegistriesByImportStream.TryGetValue(importStreamId, out var protoRegistry))
        {
            protoRegistry = new ImporterProtoRegistry();
            _protoRegistriesByImportStream[importStreamId] = protoRegistry;
        }

        // Repeated calls for the same stream reuse its existing registry instead of creating a new
        // one.
        protoRegistry.SetDescriptors(descriptors);
    }

    internal bool Contains(Guid importStreamId) => _protoRegistriesByImportStream.ContainsKey(importStreamId);

    internal void Remove(Guid importStreamId) => _protoRegistriesByImportStream.Remove(importStreamId);

    internal TypeRegistry GetTypeRegistry(Guid importStreamId)
    {
        if (!_protoRegistriesByImportStream.TryGetValue(importStreamId, out var protoRegistry))
        {
            // A stream with no registry yields TypeRegistry.Empty, never null.
            return TypeRegistry.Empty;
        }

        return protoRegistry.TypeRegistry;
    }

    internal bool TryGetFirstImportStreamIdByMethodFqn(string methodFqn, out Guid importStreamId)
    {
        // When no registry has the method, FirstOrDefault returns a default pair whose key is
        // Guid.Empty, and that value signals failure. When several streams have the method, the
        // result follows the dictionary's enumeration order.
        importStreamId = _protoRegistriesByImportStream.FirstOrDefault(x => x.Value.TryFindMethod(methodFqn, out _))
            .Key;
        return importStreamId != Guid.Empty;
    }

    internal IEnumerable<FileDescriptor> GetDescriptorsForImportStream(Guid importStreamId)
        => TryGetRegistry(importStreamId)?.GetDescriptors() ?? [];

    internal IReadOnlyDictionary<Guid, IEnumerable<MethodDescriptor>> GetMethodDescriptorsByImportStream()
        => _protoRegistriesByImportStream.ToDictionary(x => x.Key, x => x.Value.GetMethodDescriptors());

    internal IEnumerable<MessageDescriptor> GetMessageDescriptorsForImportStream(Guid importStreamId)
        => TryGetRegistry(importStreamId)?.GetMessageDescriptors() ?? [];

    internal MethodDescriptor FindMethod(string fqn, Guid? importStreamId)
    {
        if (!importStreamId.HasValue)
        {
            // A null stream id is an error here, whereas TryFindMethod simply returns false for
            // it.
            throw new MissingImportStreamIdException();
        }

        return TryFindMethod(fqn, importStreamId.Value, out var descriptor)
            ? descriptor
            : throw new GrpcMethodNotFoundException(fqn);
    }

    internal bool TryFindMethod(string fqn, Guid? importStreamId, [NotNullWhen(true)] out MethodDescriptor? descriptor)
    {
        descriptor = null;

        if (!importStreamId.HasValue)
        {
            return false;
        }

        var protoRegistry = TryGetRegistry(importStreamId.Value);
        if (protoRegistry == null)
        {
            return false;
        }

        return protoRegistry.TryFindMethod(fqn, out descriptor);
    }

    /// <summary>
    /// Collects the full names of all methods in every service of the stream's descriptors. An
    /// unknown stream gives an empty set.
    /// </summary>
    internal HashSet<string> GetMethodNamesForImportStream(Guid importStreamId)
        => GetDescriptorsForImportStream(importStreamId)
            .SelectMany(d => d.Services)
            .SelectMany(s => s.Methods)
            .Select(m => m.FullName)
            .ToHashSet();

    private ImporterProtoRegistry? TryGetRegistry(Guid importStreamId)
        => _protoRegistriesByImportStream.TryGetValue(importStreamId, out var registry) ? registry : null;

    private void ImportStreamDeleted(object? sender, ImportStreamDeletedArgs e) => Remove(e.Id);
}
