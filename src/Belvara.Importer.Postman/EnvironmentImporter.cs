/*
 * Imports a Postman environment file as one environment with a fresh Id, a sanitised name and a
 * random colour. Variables are split by their secret flag: non-secret ones go into the global
 * content and secret ones into the user content, each as a JSON object keyed by variable name.
 */
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Belvara.Common.Utils;
using Belvara.Data.Api.FileSystem;
using Belvara.Data.Models;
using Belvara.Importer.Api;
using Belvara.Importer.Api.Models;
using Environment = Belvara.Importer.Postman.Models.Environment;

namespace Belvara.Importer.Postman;

internal class EnvironmentImporter : IProjectImporter
{
    private readonly PostmanDeserializer _deserializer;
    private readonly IPathProvider _pathProvider;

    public EnvironmentImporter(PostmanDeserializer deserializer, IPathProvider pathProvider)
    {
        _deserializer = deserializer;
        _pathProvider = pathProvider;
    }

    public string Name => "postman_environment_importer";

    public string AcceptedFileExtension => ".json";

    public async Task<ProjectImportResult> Import(string filePath)
    {
        var environment = await _deserializer.DeserializeEnvironment(filePath);

        if (environment == null)
        {
            return new ProjectImportResult();
        }

        // A missing variable list produces two empty JSON objects.
        var variables = environment.Variables ?? [];

        var belvaraEnvironment = new Belvara.Data.Models.Environment()
        {
            Id = Guid.NewGuid(),
            Name = _pathProvider.ReplaceInvalidFileNameCharacters(environment.Name, '_'),
            Color = GetRandomColor(),
            GlobalContent = ConvertToJson(variables.Where(v => !v.IsSecret)),
            UserContent = ConvertToJson(variables.Where(v => v.IsSecret))
        };

        return new ProjectImportResult()
        {
            Environments = { belvaraEnvironment }
        };
    }

    private JsonElement ConvertToJson(IEnumerable<Models.EnvironmentVariable> variables)
    {
        var obj = new JsonObject();

        foreach (var variable in variables)
        {
            // JsonObject.Add throws on a duplicate key, so two variables with the same key make
            // the import fail.
            obj.Add(variable.Key, variable.Value);
        }

        return JsonUtil.SerializeToElement(obj);
    }

    private static string GetRandomColor()
    {
        // Next(0x1000000) returns 0 to 0xFFFFFF, and X6 pads to six uppercase hex digits, e.g. 255
        // becomes #0000FF.
        return $"#{Random.Shared.Next(0x1000000):X6}";
    }
}
