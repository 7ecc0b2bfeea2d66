/*
 * Stores raw request bodies through the string-based storage, declaring the txt extension and the
 * Raw content type.
 */
using Belvara.Data.Api.FileSystem;
using Belvara.Rest.Data.Models;

namespace Belvara.Rest.Data.RequestContentStorage;

public class RawRequestContentStorage(IFileService fileService) : StringBasedRequestContentStorage(fileService)
{
    public override string FileExtension { get; } = "txt";
    public override RestRequestContentType RequestContentType { get; } = RestRequestContentType.Raw;
}
