/*
 * Represents one directory in the operation tree, holding child directories, operations and
 * operation collections, each kept in a sorted container keyed by Name. Code in the assembly
 * builds the tree through the internal Add overloads and DirectoryByName, while callers read
 * children through the public enumerations.
 */
using System.Collections.Generic;
using System.Linq;
using Belvara.Common;
using Belvara.Data.Api.Extensions;

namespace Belvara.Data.Models;

public class OperationDirectory : OperationTreeNode
{
    private readonly SimpleSortedDictionary<string, OperationDirectory> _directories =
        new(x => x.Name);

    private readonly SimpleSortedList<string, Operation> _operations = new(x => x.Name);
    private readonly SimpleSortedList<string, OperationCollection>
        _operationCollections = new(x => x.Name);

    internal OperationDirectory(string path, string projectRelativePath)
    {
        Path = path;
        ProjectRelativePath = projectRelativePath;
        // Runs after Path and ProjectRelativePath are assigned, because the GetFileName extension
        // reads this node.
        Name = this.GetFileName();
    }

    public IEnumerable<Operation> Operations => _operations.Values;
    public IEnumerable<OperationCollection> OperationCollections => _operationCollections.Values;
    public IEnumerable<OperationDirectory> Directories => _directories.Values;
    /// <summary>
    /// Yields this directory's own operations first, then recurses into each child directory in
    /// order. Operations inside collections are not included.
    /// </summary>
    public IEnumerable<Operation> AllOperations => Operations.Concat(Directories.SelectMany(d => d.AllOperations));

    public override string ToString() =>
        $"{Path} [{_operations.Count} Operations / {_operationCollections.Count} Operation Collections / {_directories.Count} Directories]";

    /// <summary>
    /// Looks only at direct children by name, not at a nested path.
    /// </summary>
    internal OperationDirectory DirectoryByName(string name) => _directories.GetValueOrDefault(name);

    internal void Add(OperationDirectory dir) => _directories.Add(dir);

    internal void Add(OperationCollection collection) => _operationCollections.Add(collection);

    internal void Add(Operation op) => _operations.Add(op);
}
