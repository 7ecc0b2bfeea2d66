/*
 * Holds runtime descriptors for one descriptor set and indexes them for lookup. SetDescriptors
 * replaces everything: it rebuilds file descriptors from the set, patches them, then derives the
 * TypeRegistry, a method index keyed by full name and the list of top-level message types. The
 * getters and TryFindMethod return these live collections, so they change when SetDescriptors runs
 * again.
 */
using System.Diagnostics.CodeAnalysis;
using Google.Protobuf;
using Google.Protobuf.Reflection;

namespace Belvara.Grpc.Core.Importer;

public sealed class ImporterProtoRegistry
{
    private readonly List<FileDescriptor> _fileDescriptors = [];
    private readonly Dictionary<string, MethodDescriptor> _methodDescriptorsByName = new();
    private readonly List<MessageDescriptor> _messageDescriptors = [];

    internal TypeRegistry TypeRegistry { get; private set; } = TypeRegistry.Empty;

    internal void SetDescriptors(FileDescriptorSet descriptorSet)
    {
        // Cleared first so a new set replaces the old one instead of merging with it.
        _fileDescriptors.Clear();

        this.AddDescriptors(descriptorSet);

        this.TypeRegistry = TypeRegistry.FromFiles(_fileDescriptors);

        _methodDescriptorsByName.Clear();

        foreach (var methodDescriptor in _fileDescriptors
            .SelectMany(f => f.Services)
            .SelectMany(s => s.Methods))
        {
            // Indexer assignment means a duplicate full name keeps the last method seen.
            _methodDescriptorsByName[methodDescriptor.FullName] = methodDescriptor;
        }

        _messageDescriptors.Clear();

        // Only top-level message types; nested types are not added here.
        _messageDescriptors.AddRange(_fileDescriptors
            .SelectMany(f => f.MessageTypes));
    }

    internal IEnumerable<MethodDescriptor> GetMethodDescriptors() => _methodDescriptorsByName.Values;

    internal IEnumerable<FileDescriptor> GetDescriptors() => _fileDescriptors;

    internal IEnumerable<MessageDescriptor> GetMessageDescriptors() => _messageDescriptors;

    internal bool TryFindMethod(string fqn, [NotNullWhen(true)] out MethodDescriptor? descriptor) =>
        _methodDescriptorsByName.TryGetValue(fqn, out descriptor);

    private void AddDescriptors(FileDescriptorSet set)
    {
        // Each file proto is reserialized and rebuilt as runtime descriptors, with cross-file
        // references resolved from this same list.
        var parsedFiles = FileDescriptor.BuildFromByteStrings(
            set.File.Select(f => f.ToByteString()));

        // Patched before being stored, so every descriptor this registry returns already uses
        // reflection-based parsers and accessors.
        ProtoDescriptorPatcher.PatchDescriptors(parsedFiles);

        _fileDescriptors.AddRange(parsedFiles);
    }
}
