/*
 * Reads a stored JSON response from an absolute path through the IFileSystem abstraction and
 * returns it re-serialized with JsonUtil's settings.
 */
using Belvara.Common.Utils;
using Belvara.Rest.Data.Models;
using System.IO.Abstractions;
using System.Text.Json;
using System.Threading.Tasks;

namespace Belvara.Rest.Core.Operations.ResponseLoader;

public class JsonFormattedResponseLoader : IFormattedResponseLoader
{
    private readonly IFileSystem _fileSystem;

    public JsonFormattedResponseLoader(IFileSystem fileSystem)
    {
        _fileSystem = fileSystem;
    }

    public RestResponseContentType ContentType => RestResponseContentType.Json;

    public async Task<string?> LoadFormattedResponse(string location)
    {
        // The stream is disposed asynchronously when the method exits. A missing file or
        // unreadable content throws to the caller, where RestResponseLoader falls back to raw
        // text.
        await using var fileStream = _fileSystem.File.OpenRead(location);
        var result = await JsonUtil.Deserialize<JsonElement>(fileStream);
        return JsonUtil.Serialize(result);
    }
}
