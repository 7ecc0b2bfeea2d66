using Google.Protobuf;
using Google.Protobuf.Reflection;
using Google.Rpc;
using Belvara.Grpc.Core.Importer;

namespace Belvara.Grpc.Core.Utils;

public class ProtoJsonFormatterFactory(ProtoRegistryAccessor protoRegistryAccessor)
{
    /// <summary>
    /// The google.rpc types are added after the stream's own files, so the details of rich error
    /// statuses can be written too; a file of the same name from the stream wins.
    /// </summary>
    public ProtoJsonFormatter CreateFormatter(Guid? importStreamId)
    {
        var files = importStreamId.HasValue ? protoRegistryAccessor.GetDescriptorsForImportStream(importStreamId.Value) : [];
        var typeRegistry = TypeRegistry.FromFiles(files.Concat([StatusReflection.Descriptor, ErrorDetailsReflection.Descriptor]));

        return new ProtoJsonFormatter(new JsonFormatter(JsonFormatter.Settings.Default
            .WithFormatDefaultValues(true)
            .WithIndentation()
            .WithTypeRegistry(typeRegistry)));
    }
}
