/*
 * Reads a stored XML response from an absolute path through the IFileSystem abstraction and
 * returns the parsed document as an indented string.
 */
using Belvara.Rest.Data.Models;
using System.IO.Abstractions;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Belvara.Rest.Core.Operations.ResponseLoader;

public class XmlFormattedResponseLoader : IFormattedResponseLoader
{
    private readonly IFileSystem _fileSystem;

    public XmlFormattedResponseLoader(IFileSystem fileSystem)
    {
        _fileSystem = fileSystem;
    }

    public RestResponseContentType ContentType => RestResponseContentType.Xml;

    public async Task<string?> LoadFormattedResponse(string location)
    {
        await using var fileStream = _fileSystem.File.OpenRead(location);
        // XDocument.Load reads synchronously, so the only asynchronous step in this method is
        // disposing the stream.
        var result = XDocument.Load(fileStream);

        return result.ToString();
    }
}
