/*
 * Holds one flat list of imported REST operations, which SetOperations replaces wholesale.
 * GetOperationById returns the first operation matching the import id, or null.
 */
using Belvara.Rest.Core.Models;

namespace Belvara.Rest.Core.Importer;

public class ImporterRestRegistry
{
    private readonly List<ImportedRestOperation> _operations = [];

    internal void SetOperations(IEnumerable<ImportedRestOperation> operations)
    {
        _operations.Clear();
        _operations.AddRange(operations);
    }

    internal IEnumerable<ImportedRestOperation> GetOperations() => _operations;

    internal ImportedRestOperation? GetOperationById(string id) => _operations.Find((op) => op.ImportId == id);
}
