/*
 * Rewires runtime-built Google.Protobuf descriptors so their messages parse into ReflectionMessage
 * instances and read fields and oneofs through reflection accessors instead of generated classes.
 * PatchDescriptors walks each file's messages and recurses into nested types, replacing each
 * message's parser, each field's accessor and each oneof's accessor. The descriptor members
 * involved are not public, so .NET UnsafeAccessor declarations supply refs to the private fields
 * and a call to the non-public OneofAccessor constructor. Assigning through those refs writes
 * directly into the descriptor objects.
 */
using System.Runtime.CompilerServices;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using Belvara.Grpc.Core.Models;

namespace Belvara.Grpc.Core.Importer;

internal static class ProtoDescriptorPatcher
{
    internal static void PatchDescriptors(IEnumerable<FileDescriptor> fileDescriptors)
    {
        // Only top-level messages here; nested types are reached through the recursive overload.
        var messageDescriptors = fileDescriptors.SelectMany(fd => fd.MessageTypes);
        PatchDescriptors(messageDescriptors);
    }

    private static void PatchDescriptors(IEnumerable<MessageDescriptor> messageDescriptors)
    {
        foreach (var messageDescriptor in messageDescriptors)
        {
            // Patch message parser
            messageDescriptor.GetParserRef() = new MessageParser<ReflectionMessage>(() => new ReflectionMessage(messageDescriptor));

            // Recursive
            PatchDescriptors(messageDescriptor.NestedTypes);

            // Patch fields' accessors
            PatchFields(messageDescriptor);

            // Patch oneof accessors
            PatchOneofs(messageDescriptor);
        }
    }

    private static void PatchFields(MessageDescriptor messageDescriptor)
    {
        // Every field of the message gets a reflection accessor, including fields inside oneofs.
        foreach (var fieldDescriptor in messageDescriptor.Fields.InDeclarationOrder())
        {
            fieldDescriptor.GetAccessorRef() = new ReflectionMessageFieldAccessor(fieldDescriptor);
        }
    }

    private static void PatchOneofs(MessageDescriptor messageDescriptor)
    {
        foreach (var oneofDescriptor in messageDescriptor.Oneofs)
        {
            // The reflection accessor supplies the case getter and clearer delegates wrapped in
            // the library's own OneofAccessor type.
            var accessor = new ReflectionOneofAccessor(oneofDescriptor);
            oneofDescriptor.GetAccessorRef() = CreateOneofAccessor(oneofDescriptor, accessor.GetOneofCase, accessor.ClearOneofCase);
        }
    }

    /// <summary>
    /// Calls OneofAccessor's non-public constructor with these parameter types.
    /// </summary>
    [UnsafeAccessor(UnsafeAccessorKind.Constructor)]
    private static extern OneofAccessor CreateOneofAccessor(OneofDescriptor descriptor, Func<IMessage, int> getter, Action<IMessage> clearer);

    /// <summary>
    /// Returns a ref to the descriptor's private "accessor" field, so assigning to the result
    /// replaces the stored accessor.
    /// </summary>
    [UnsafeAccessor(UnsafeAccessorKind.Field, Name = "accessor")]
    private static extern ref OneofAccessor GetAccessorRef(this OneofDescriptor descriptor);

    /// <summary>
    /// Same pattern for fields: a writable ref to the private "accessor" field of FieldDescriptor.
    /// </summary>
    [UnsafeAccessor(UnsafeAccessorKind.Field, Name = "accessor")]
    private static extern ref IFieldAccessor GetAccessorRef(this FieldDescriptor descriptor);

    /// <summary>
    /// Gets a ref to the descriptor's underlying MessageParser.
    /// </summary>
    /// <param name="descriptor">The descriptor to obtain the parser ref for.</param>
    /// <returns>A ref to the descriptor's properly typed underlying MessageParser.</returns>
    [UnsafeAccessor(UnsafeAccessorKind.Field, Name = "<Parser>k__BackingField")]
    private static extern ref MessageParser GetParserRef(this MessageDescriptor descriptor);
}
