/*
 * Options for importing an OpenAPI file by path. ShallowCopy returns a new instance with the same
 * Path.
 */
namespace Belvara.Rest.Data.Models.Importer;

public class OpenApiFileImporterOptions
{
	public string Path { get; set; } = string.Empty;

	public OpenApiFileImporterOptions ShallowCopy()
	{
		return new OpenApiFileImporterOptions
		{
			Path = Path
		};
	}
}
