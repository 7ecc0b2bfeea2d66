/*
 * Lists the proto files to import and the paths used to resolve imports.
 */
namespace Belvara.Grpc.Data.Models.Importer;

public class ProtoFileImporterOptions
{
    public List<string> Files { get; set; } = new();
    public List<string> ImportPaths { get; set; } = new();
}
