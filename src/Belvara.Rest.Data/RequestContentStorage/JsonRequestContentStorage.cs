/*
 * Stores JSON request bodies through the string-based storage, declaring the json extension and
 * the Json content type.
 */
using Belvara.Data.Api.FileSystem;
using Belvara.Rest.Data.Models;

namespace Belvara.Rest.Data.RequestContentStorage;

public class JsonRequestContentStorage(IFileService fileService) : StringBasedRequestContentStorage(fileService)
{
    public override string FileExtension { get; } = "json";
    public override RestRequestContentType RequestContentType { get; } = RestRequestContentType.Json;
}
