/*
 * Text storage for XML request bodies using the xml extension. Reading and writing come entirely
 * from StringBasedRequestContentStorage.
 */
using Belvara.Data.Api.FileSystem;
using Belvara.Rest.Data.Models;

namespace Belvara.Rest.Data.RequestContentStorage;

public class XmlRequestContentStorage : StringBasedRequestContentStorage
{
	public XmlRequestContentStorage(IFileService fileService) : base(fileService)
	{
	}

	public override string FileExtension => "xml";
	public override RestRequestContentType RequestContentType => RestRequestContentType.Xml;
}
