/*
 * Puts a set of proto file descriptors into dependency order, so that every emitted file comes
 * after the files it imports, and adds the embedded well-known type files. BuildTree makes one
 * node per file name and links each dependency to the files that import it. Files with no imports
 * are the roots. WalkTree then emits files breadth-wise from those roots, and FixDependencies
 * writes the ordered list back into the caller's set.
 */
using Google.Protobuf.Reflection;
using Grpc.Reflection.V1Alpha;
using Belvara.Grpc.Core.Exceptions;
using Belvara.Grpc.Core.Resources;

namespace Belvara.Grpc.Core.Importer;

internal static class ProtoFileDescriptorDependencyTreeBuilder
{
    /// <summary>
    /// Parsed once from an embedded binary resource and shared by every call to FixDependencies.
    /// </summary>
    private static readonly FileDescriptorSet WellKnownFileDescriptorSet =
        FileDescriptorSet.Parser.ParseFrom(Binary.WellKnownTypesFileDescriptorSet);

    public static void FixDependencies(FileDescriptorSet set)
    {
        // Protobuf messages compare by value, so a well-known file is skipped only when an
        // identical proto is already present.
        var files = set.File.ToHashSet();
        set.File.AddRange(WellKnownFileDescriptorSet.File.Where(f => !files.Contains(f)));

        var result = BuildSorted(set.File);

        // The set is changed in place: its file list is replaced by the ordered result.
        set.File.Clear();
        set.File.AddRange(result);
    }

    private static List<FileDescriptorProto> BuildSorted(IEnumerable<FileDescriptorProto> protos)
    {
        List<FileDescriptorProto> result = [];
        HashSet<string> names = [];

        var nodes = BuildTree(protos);
        WalkTree(nodes, result, names);

        return result;
    }

    private class Node(FileDescriptorProto proto)
    {
        public FileDescriptorProto Proto { get; } = proto;

        public HashSet<Node> Dependents { get; } = [];
    }

    private static FileDescriptorProto DuplicateProto(FileDescriptorProto proto, string newName)
    {
        var protoDuplicate = proto.Clone();
        protoDuplicate.Name = newName;
        return protoDuplicate;
    }

    private static List<Node> BuildTree(IEnumerable<FileDescriptorProto> protos)
    {
        // Files sharing a name collapse to the first one. The queue starts with every named node
        // and grows with any cloned dependency nodes.
        var nodesByName = protos.GroupBy(x => x.Name).ToDictionary(p => p.Key, p => new Node(p.First()));
        var queue = new Queue<Node>(nodesByName.Values);
        while (queue.TryDequeue(out var node))
        {
            foreach (var dependency in node.Proto.Dependency)
            {
                var (dependencyNode, newlyAdded) = FindDependencyNode(dependency, nodesByName);
                if (dependencyNode is null)
                {
                    // An import matching no file, even after normalisation, stops the whole build.
                    throw new ProtoDependencyNotFoundException(dependency, node.Proto.Name);
                }

                if (newlyAdded)
                {
                    queue.Enqueue(dependencyNode);
                    // Registering the clone under the requested name lets later imports of that
                    // exact spelling find it directly instead of cloning again.
                    nodesByName[dependency] = dependencyNode;
                }

                dependencyNode.Dependents.Add(node);
            }
        }

        // Only files with no imports start the walk. Everything else is reached through Dependents
        // links.
        return nodesByName.Values.Where(n => n.Proto.Dependency.Count == 0).ToList();
    }

    private static void WalkTree(
        ICollection<Node> nodes,
        ICollection<FileDescriptorProto> result,
        ISet<string> seenNames
    )
    {
        var emitted = new List<Node>();
        foreach (var node in nodes)
        {
            // A file is emitted only once all of its imports are emitted and its name is new. For
            // example, if c imports a and b, and b imports a, then c is skipped when reached from
            // a. It is emitted later, when reached from b.
            if (node.Proto.Dependency.All(seenNames.Contains) && seenNames.Add(node.Proto.Name))
            {
                result.Add(node.Proto);
                emitted.Add(node);
            }
        }

        // Recursively walk the tree from the nodes emitted here
        foreach (var initialNode in emitted)
        {
            WalkTree(initialNode.Dependents, result, seenNames);
        }
    }

    private static (Node? Node, bool CreatedAsCopy) FindDependencyNode(
        string dependency,
        IReadOnlyDictionary<string, Node> nodesByName
    )
    {
        if (nodesByName.TryGetValue(dependency, out var dependencyNode))
        {
            return (dependencyNode, false);
        }

        var normalizedDependencyName = NormalizeProtoFilePath(dependency);
        // Names are compared after separator normalisation and lower-casing. So an import of
        // "Foo.proto" can match a file named "foo.proto", which is then cloned under the name
        // "Foo.proto".
        var protoToClone = nodesByName.Where(x => normalizedDependencyName == NormalizeProtoFilePath(x.Key))
            .Select(x => x.Value.Proto)
            .FirstOrDefault();

        return protoToClone == null ? (null, false) : (new Node(DuplicateProto(protoToClone, dependency)), true);
    }

    private static string NormalizeProtoFilePath(string path)
        => Belvara.Common.Utils.PathUtils.NormalizePathSeparators(path, false).ToLowerInvariant();
}
