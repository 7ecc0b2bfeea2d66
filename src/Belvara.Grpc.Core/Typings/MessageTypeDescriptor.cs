/*
 * Describes a protobuf message type for typing. Its full name gets a proto. prefix, so
 * pkg.Greeting becomes proto.pkg.Greeting. A repeated use makes it a list but not an array, and
 * its properties are its fields in declaration order.
 */
using Google.Protobuf.Reflection;
using Belvara.Core.Api.Typings;

namespace Belvara.Grpc.Core.Typings;

internal class MessageTypeDescriptor(
    MessageDescriptor descriptor,
    bool isRepeated,
    IServiceProvider serviceProvider,
    object? state)
    : ITypeDescriptor
{
    public string FullName => "proto." + descriptor.FullName;
    public string Name => descriptor.Name;
    public bool IsEnumerated => isRepeated;
    public bool IsArray => false;
    public bool IsList => isRepeated;

    public IEnumerable<IPropertyDescriptor> GetProperties()
    {
        return descriptor.Fields.InDeclarationOrder().Select(f => new FieldPropertyDescriptor(f, serviceProvider, state));
    }
}
