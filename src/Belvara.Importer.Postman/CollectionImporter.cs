/*
 * Imports a Postman collection file as a folder tree plus the auth configs it uses. A single
 * AuthConfigResolver serves both the operation walk and the collection-level auth, so equal
 * credentials collapse into one config, and it is read only after both have run.
 */
using System.Linq;
using Belvara.Data.Api.FileSystem;
using Belvara.Importer.Api;
using Belvara.Importer.Api.Models;

namespace Belvara.Importer.Postman;

internal class CollectionImporter : IProjectImporter
{
    private readonly PostmanDeserializer _deserializer;
    private readonly IPathProvider _pathProvider;

    public CollectionImporter(PostmanDeserializer deserializer, IPathProvider pathProvider)
    {
        _deserializer = deserializer;
        _pathProvider = pathProvider;
    }

    public string Name => "postman_collection_importer";

    public string AcceptedFileExtension => ".json";

    public async Task<ProjectImportResult> Import(string filePath)
    {
        var collection = await _deserializer.DeserializeCollection(filePath);

        if (collection == null)
        {
            return new ProjectImportResult();
        }

        using var authConfigResolver = new AuthConfigResolver();

        var operationResolver = new OperationResolver(authConfigResolver, _pathProvider);
        var importedFolder = operationResolver.ResolveOperations(collection.Items);

        // Collection auth is attached to the root folder, and resolving it here, before
        // GetResolvedAuthConfigs, keeps its config in the list.
        if (collection.Auth != null && importedFolder != null)
        {
            importedFolder.AuthId = authConfigResolver.Resolve(collection.Auth);
        }

        // ToList copies the configs before the resolver is disposed at method exit.
        return new ProjectImportResult()
        {
            RootDirectory = importedFolder,
            AuthConfigs = authConfigResolver.GetResolvedAuthConfigs().ToList()
        };
    }
}
