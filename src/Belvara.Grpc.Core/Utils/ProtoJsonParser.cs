using Google.Protobuf;
using Google.Protobuf.Reflection;
using Belvara.Grpc.Core.Importer;

namespace Belvara.Grpc.Core.Utils;

public class ProtoJsonParser(ProtoRegistryAccessor protoRegistryAccessor)
{
    /// <summary>
    /// Unknown fields are rejected; Any values resolve their types in the import stream's registry.
    /// </summary>
    public IMessage Parse(string json, MessageDescriptor descriptor, Guid importStreamId)
    {
        var parser = new JsonParser(JsonParser.Settings.Default
            .WithTypeRegistry(protoRegistryAccessor.GetTypeRegistry(importStreamId)));
        return parser.Parse(json, descriptor);
    }
}
