/*
 * Reads or clears the active case of one oneof, addressed by the oneof's name, on a
 * ReflectionMessage; any other message type throws InvalidOperationException. When no case is set,
 * GetOneofCase returns 0, the protobuf value for "none".
 */
using System;
using Google.Protobuf;
using Google.Protobuf.Reflection;

namespace Belvara.Grpc.Core.Models;

public class ReflectionOneofAccessor(OneofDescriptor descriptor)
{
    public OneofDescriptor Descriptor { get; } = descriptor;

    public int GetOneofCase(IMessage message)
    {
        if (message is not ReflectionMessage reflectionMessage)
        {
            throw new InvalidOperationException("Only ReflectionMessage is supported");
        }

        return reflectionMessage.GetOneofCase(Descriptor.Name) ?? 0;
    }

    public void ClearOneofCase(IMessage message)
    {
        if (message is not ReflectionMessage reflectionMessage)
        {
            throw new InvalidOperationException("Only ReflectionMessage is supported");
        }

        reflectionMessage.ClearOneofCase(Descriptor.Name);
    }
}
