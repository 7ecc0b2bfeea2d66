/*
 * Describes one protobuf field as a readable and writable property named by its JSON name. Message
 * fields become a MessageTypeDescriptor that carries the repeated flag. Other fields use their CLR
 * type, so a repeated field with CLR type T becomes List<T>.
 */
using Google.Protobuf.Reflection;
using Belvara.Core.Api.Typings;
using Belvara.Grpc.Core.Models;
using Belvara.Grpc.Core.Utils;

namespace Belvara.Grpc.Core.Typings;

internal class FieldPropertyDescriptor(FieldDescriptor descriptor, IServiceProvider serviceProvider, object? state)
    : IPropertyDescriptor
{
    public string Name => descriptor.JsonName;
    public bool CanRead => true;
    public bool CanWrite => true;

    public ITypeDescriptor GetPropertyType()
    {
        var type = descriptor.FieldType.ClrType();

        // Adjust generic types.
        if (type == typeof(ReflectionMessage))
        {
            return new MessageTypeDescriptor(descriptor.MessageType, descriptor.IsRepeated, serviceProvider, state);
        }

        if (descriptor.IsRepeated)
        {
            type = typeof(List<>).MakeGenericType(type);
        }

        return new ReflectionTypeDescriptor(type, serviceProvider, state);
    }
}
