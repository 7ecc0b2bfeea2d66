/*
 * Implements IFieldAccessor for one field by casting each message to ReflectionMessage and
 * delegating to its field methods, so any other IMessage type fails with an InvalidCastException.
 */
using Google.Protobuf;
using Google.Protobuf.Reflection;

namespace Belvara.Grpc.Core.Models;

public class ReflectionMessageFieldAccessor(FieldDescriptor descriptor) : IFieldAccessor
{
    public FieldDescriptor Descriptor { get; } = descriptor;

    /// <summary>
    /// Clearing is done by setting the field to null.
    /// </summary>
    public void Clear(IMessage message) => ((ReflectionMessage)message).SetFieldValue(Descriptor, null);

    public object GetValue(IMessage message) => ((ReflectionMessage)message).GetFieldValue(Descriptor);

    public bool HasValue(IMessage message) => ((ReflectionMessage)message).HasFieldValue(Descriptor);

    /// <summary>
    /// The dynamic cast picks the SetFieldValue overload from the value's runtime type.
    /// </summary>
    public void SetValue(IMessage message, object value) => ((ReflectionMessage)message).SetFieldValue(Descriptor, (dynamic)value);
}
