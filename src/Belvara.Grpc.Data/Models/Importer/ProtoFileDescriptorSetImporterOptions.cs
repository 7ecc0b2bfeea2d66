/*
 * Lists the descriptor-set files to import, starting empty.
 */
namespace Belvara.Grpc.Data.Models.Importer;

public class ProtoFileDescriptorSetImporterOptions
{
    public List<string> Files { get; set; } = new();
}
