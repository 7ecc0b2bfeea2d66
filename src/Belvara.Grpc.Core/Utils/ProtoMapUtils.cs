/*
 * Builds the CLR pieces for a map field from its descriptor. The key and value fields are looked
 * up in the entry message, and their CLR types close generic types by reflection.
 * CreateClrInstance gives the store for the map's entries, and CreateCodec gives the codec that
 * reads and writes them.
 */
using System.Collections;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;
using Belvara.Grpc.Core.Models;

namespace Belvara.Grpc.Core.Utils;

/// <summary>
/// A map field is a repeated field of generated entry messages with the key as field 1 and the
/// value as field 2.
/// </summary>
internal static class ProtoMapUtils
{
    internal static FieldDescriptor MapKeyField(this FieldDescriptor field) =>
        field.MessageType.FindFieldByNumber(ProtoConstants.MapKeyFieldNumber);

    internal static FieldDescriptor MapValueField(this FieldDescriptor field) =>
        field.MessageType.FindFieldByNumber(ProtoConstants.MapValueFieldNumber);

    internal static IDictionary CreateClrInstance(FieldDescriptor field) =>
        (IDictionary)Activator.CreateInstance(MakeMapType(typeof(ReflectionMapField<,>), field), field)!;

    /// <summary>
    /// The map field's own tag goes to the codec, so each entry is written as one field of that
    /// number.
    /// </summary>
    internal static object CreateCodec(FieldDescriptor field) =>
        Activator.CreateInstance(
            MakeMapType(typeof(MapField<,>.Codec), field),
            field.MapKeyField().Codec(),
            field.MapValueField().Codec(),
            field.Tag())!;

    /// <summary>
    /// Closes a two-parameter generic over the key and value CLR types; e.g. a map with int32 keys
    /// and values turns ReflectionMapField&lt;,&gt; into ReflectionMapField&lt;int, int&gt;.
    /// </summary>
    private static Type MakeMapType(Type genericType, FieldDescriptor field) =>
        genericType.MakeGenericType(field.MapKeyField().FieldType.ClrType(), field.MapValueField().FieldType.ClrType());
}
