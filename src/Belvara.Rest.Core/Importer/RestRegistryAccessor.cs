/*
 * Keeps the imported REST operations of each import stream in memory, keyed by the stream's id.
 * SetOperations creates a stream's registry on first use and fills it from an OpenAPI document.
 * The lookups return an empty sequence or null for an unknown stream. A stream's registry is
 * removed when ImportStreamDeleted fires, through the handler subscribed in the constructor.
 */
using Belvara.Rest.Core.Models;
using Belvara.Rest.Data.Events;
using Microsoft.OpenApi.Models;

namespace Belvara.Rest.Core.Importer;

public sealed class RestRegistryAccessor
{
    private readonly Dictionary<Guid, ImporterRestRegistry> _restRegistriesByImportStream = [];

    public RestRegistryAccessor(ImportStreamEvents importStreamEvents)
    {
        importStreamEvents.ImportStreamDeleted += ImportStreamDeleted;
    }

    internal void SetOperations(Guid importStreamId, OpenApiDocument document)
    {
        if (!_restRegistriesByImportStream.TryGetValue(importStreamId, out var restRegistry))
        {
            restRegistry = new ImporterRestRegistry();
            _restRegistriesByImportStream[importStreamId] = restRegistry;
        }

        // Each pair of path and HTTP method becomes one operation, with the method uppercased; for
        // example, Get becomes "GET".
        restRegistry.SetOperations(document.Paths.SelectMany(path => path.Value.Operations
            .Select(op => new ImportedRestOperation(op.Key.ToString().ToUpperInvariant(), path.Key, op.Value))));
    }

    internal bool Contains(Guid importStreamId) => _restRegistriesByImportStream.ContainsKey(importStreamId);

    internal IEnumerable<ImportedRestOperation> GetOperationsForImportStream(Guid importStreamId)
        => _restRegistriesByImportStream.TryGetValue(importStreamId, out var registry) ? registry.GetOperations() : [];

    internal ImportedRestOperation? GetOperationById(string? importId, Guid? importStreamId)
    {
        // Returns null when the id or the stream id is missing, or when the stream has no
        // registry.
        if (importId == null || !importStreamId.HasValue || !_restRegistriesByImportStream.TryGetValue(importStreamId.Value, out var registry))
        {
            return null;
        }

        return registry.GetOperationById(importId);
    }

    /// <summary>
    /// Builds a new dictionary, so a later SetOperations for a new stream or a deletion does not
    /// change its keys.
    /// </summary>
    internal IReadOnlyDictionary<Guid, IEnumerable<ImportedRestOperation>> GetOperationsByImportStream()
        => _restRegistriesByImportStream.ToDictionary(x => x.Key, x => x.Value.GetOperations());

    private void ImportStreamDeleted(object? sender, ImportStreamDeletedArgs e) => _restRegistriesByImportStream.Remove(e.Id);
}
