/*
 * Builds Google.Protobuf field codecs and wire tags from runtime FieldDescriptors, so
 * reflection-based messages can read and write fields without generated classes. Codec picks a
 * FieldCodec by field type and uses Tag, which combines the field number with the wire type from
 * WireType. Map fields are handed to ProtoMapUtils, nested messages parse into new
 * ReflectionMessage instances, and groups throw.
 */
using Google.Protobuf;
using Google.Protobuf.Reflection;
using Belvara.Grpc.Core.Models;

namespace Belvara.Grpc.Core.Utils;

public static class ProtoWireUtils
{
    /// <summary>
    /// The result is typed as object because each field type yields a differently typed
    /// FieldCodec&lt;T&gt;, so callers must know the element type to use it.
    /// </summary>
    internal static object Codec(this FieldDescriptor field)
    {
        if (field.IsMap)
        {
            return ProtoMapUtils.CreateCodec(field);
        }

        // Maps return before this point, so Codec never builds a tag for them here.
        var tag = field.Tag();
        return field.FieldType switch
        {
            FieldType.Enum => FieldCodec.ForEnum<int>(tag, x => x, x => x),
            FieldType.Double => FieldCodec.ForDouble(tag),
            FieldType.Float => FieldCodec.ForFloat(tag),
            FieldType.Int64 => FieldCodec.ForInt64(tag),
            FieldType.UInt64 => FieldCodec.ForUInt64(tag),
            FieldType.Int32 => FieldCodec.ForInt32(tag),
            FieldType.Fixed64 => FieldCodec.ForFixed64(tag),
            FieldType.Fixed32 => FieldCodec.ForFixed32(tag),
            FieldType.Bool => FieldCodec.ForBool(tag),
            FieldType.String => FieldCodec.ForString(tag),
            FieldType.Group => throw new InvalidOperationException("Deprecated Groups not supported yet."),
            FieldType.Bytes => FieldCodec.ForBytes(tag),
            FieldType.UInt32 => FieldCodec.ForUInt32(tag),
            FieldType.SFixed32 => FieldCodec.ForSFixed32(tag),
            FieldType.SFixed64 => FieldCodec.ForSFixed64(tag),
            FieldType.SInt32 => FieldCodec.ForSInt32(tag),
            FieldType.SInt64 => FieldCodec.ForSInt64(tag),
            FieldType.Message => FieldCodec.ForMessage(tag, new MessageParser<ReflectionMessage>(() => new ReflectionMessage(field.MessageType))),
            _ => throw new InvalidOperationException("GetFieldCodec of unknown field type {field.FieldType}")
        };
    }

    internal static uint Tag(this FieldDescriptor field)
    {
        // Example: field 1 of type int32 gives (1 << 3) | 0 = 8, and field 2 of type string gives
        // (2 << 3) | 2 = 18.
        return WireFormat.MakeTag(field.FieldNumber, field.WireType());
    }

    private static WireFormat.WireType WireType(this FieldDescriptor field)
    {
        // Every repeated field, whatever its element type, gets the length-delimited wire type;
        // for example, repeated int32 field 3 gives tag (3 << 3) | 2 = 26.
        if (field.IsRepeated)
        {
            return WireFormat.WireType.LengthDelimited;
        }

        return field.FieldType switch
        {
            FieldType.Double => WireFormat.WireType.Fixed64,
            FieldType.Float => WireFormat.WireType.Fixed32,
            FieldType.Int64 => WireFormat.WireType.Varint,
            FieldType.UInt64 => WireFormat.WireType.Varint,
            FieldType.Int32 => WireFormat.WireType.Varint,
            FieldType.Fixed64 => WireFormat.WireType.Fixed64,
            FieldType.Fixed32 => WireFormat.WireType.Fixed32,
            FieldType.Bool => WireFormat.WireType.Varint,
            FieldType.String => WireFormat.WireType.LengthDelimited,
            FieldType.Group => throw new InvalidOperationException("Deprecated Groups not supported yet."),
            FieldType.Message => WireFormat.WireType.LengthDelimited,
            FieldType.Bytes => WireFormat.WireType.LengthDelimited,
            FieldType.UInt32 => WireFormat.WireType.Varint,
            FieldType.SFixed32 => WireFormat.WireType.Fixed32,
            FieldType.SFixed64 => WireFormat.WireType.Fixed64,
            FieldType.SInt32 => WireFormat.WireType.Varint,
            FieldType.SInt64 => WireFormat.WireType.Varint,
            FieldType.Enum => field.IsRepeated ? WireFormat.WireType.LengthDelimited : WireFormat.WireType.Varint,
            _ => throw new InvalidOperationException("GetWireType of unknown field type {field.FieldType}")
        };
    }
}
