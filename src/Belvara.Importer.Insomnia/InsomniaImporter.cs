/*
 * Imports an Insomnia export file into a project result. It deserializes the file and requires
 * export format 4 and a workspace. It then resolves the operation tree, the environments and the
 * auth configs collected along the way, and returns them together.
 */
using System.Text.Json;
using Belvara.Common;
using Belvara.Data.Api.FileSystem;
using Belvara.Data.Models;
using Belvara.Importer.Api;
using Belvara.Importer.Api.Models;
using Belvara.Importer.Insomnia.Models;
using Belvara.Importer.Insomnia.Resources;

namespace Belvara.Importer.Insomnia;

internal class InsomniaImporter : IProjectImporter
{
    private readonly InsomniaDeserializer _deserializer;
    private readonly IPathProvider _pathProvider;

    public InsomniaImporter(InsomniaDeserializer deserializer, IPathProvider pathProvider)
    {
        _deserializer = deserializer;
        _pathProvider = pathProvider;
    }

    public string Name => "insomnia_importer";
    public string AcceptedFileExtension => ".json";

    public async Task<ProjectImportResult> Import(string filePath)
    {
        var insomniaImport = await _deserializer.DeserializeImport(filePath);

        // A null deserialization result also fails this pattern and throws the same version error.
        if (insomniaImport is not { ExportFormat: 4 })
        {
            throw new InsomniaImportException("Wrong import format version", Strings.Exception_WrongImportFileVersion);
        }

        // Only the first workspace in the resources is used.
        var workspace = insomniaImport.Resources.OfType<Workspace>().FirstOrDefault() ??
                        throw new InsomniaImportException("Workspace in import file not found", Strings.Exception_WorkspaceNotFound);

        // Disposed when Import returns; the configs are copied into a list inside the result
        // initializer before that.
        using var authConfigResolver = new AuthConfigResolver();

        // The same resolver is handed to OperationResolver and read afterwards, so operations are
        // resolved before AuthConfigs is collected.
        var operationResolver = new OperationResolver(authConfigResolver, _pathProvider);

        var rootDirectory = operationResolver.ResolveOperations(
            workspace.Id,
            insomniaImport.Resources.OfType<RequestGroup>(),
            insomniaImport.Resources.OfType<Request>(),
            insomniaImport.Resources.OfType<GrpcRequest>());

        var environmentResolver = new EnvironmentResolver(_pathProvider);
        // ToList enumerates the lazy sequence once, so the generated environment ids stay fixed in
        // the result.
        var environments = environmentResolver
            .ResolveEnvironments(workspace.Id, insomniaImport.Resources.OfType<Models.Environment>().ToList())
            .ToList();

        return new ProjectImportResult
        {
            RootDirectory = rootDirectory,
            AuthConfigs = authConfigResolver.GetResolvedAuthConfigs().ToList(),
            Environments = environments,
        };
    }
}
