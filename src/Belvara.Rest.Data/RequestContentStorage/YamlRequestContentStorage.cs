/*
 * Text storage for YAML request bodies using the yaml extension. Reading and writing come entirely
 * from StringBasedRequestContentStorage.
 */
using Belvara.Data.Api.FileSystem;
using Belvara.Rest.Data.Models;

namespace Belvara.Rest.Data.RequestContentStorage;

public class YamlRequestContentStorage : StringBasedRequestContentStorage
{
	public YamlRequestContentStorage(IFileService fileService) : base(fileService)
	{
	}

	public override string FileExtension => "yaml";
	public override RestRequestContentType RequestContentType => RestRequestContentType.Yaml;
}
