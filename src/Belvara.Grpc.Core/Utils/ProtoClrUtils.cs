/*
 * Maps protobuf field descriptors to CLR types and default values, and turns arbitrary values into
 * the reflection wrappers used for message-typed fields. A table of default instances per scalar
 * field type is built once, when the class is initialized, and backs the default-value check.
 * Wrapping recurses through lists and dictionaries, building repeated and map containers from the
 * field. Any other raw value is stored in a well-known wrapper message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using Belvara.Common.Extensions;
using Belvara.Grpc.Core.Models;

namespace Belvara.Grpc.Core.Utils;

internal static class ProtoClrUtils
{
    /// <summary>
    /// Built from every FieldType except Group and Message: Group throws in ClrType, and Message
    /// has no scalar default.
    /// </summary>
    private static readonly IImmutableDictionary<FieldType, object?> DefaultClrInstances =
        Enum.GetValues(typeof(FieldType)).Cast<FieldType>()
            .Except(new[] { FieldType.Group, FieldType.Message })
            .ToImmutableDictionary(x => x, NewClrInstance)!;

    internal static object WrapAsReflectionMessage(FieldDescriptor field, object? value)
    {
        // Values that are already wrapped come back unchanged, so wrapping the output a second
        // time adds no extra layer.
        if (value is ReflectionMessage or ReflectionMapField<object, object> or ReflectionRepeatedField<object>)
        {
            return value!;
        }

        if (value is IMessage message)
        {
            return new ReflectionMessage(field.MessageType, message);
        }

        // Each element is wrapped with the same field (map values with the entry's value field), so a
        // repeated or map field of messages yields nested ReflectionMessage items, not repeated fields.
        if (value is IList<dynamic> list)
        {
            var repeatedField = ProtoRepeatedUtils.CreateClrInstance(field);
            foreach (var item in list)
            {
                repeatedField.Add(WrapAsReflectionMessage(field, item));
            }

            return repeatedField;
        }

        if (value is IDictionary<dynamic, dynamic> dictionary)
        {
            var mapField = ProtoMapUtils.CreateClrInstance(field);
            foreach (var (key, val) in dictionary)
            {
                mapField[key] = WrapAsReflectionMessage(field.MapValueField(), val);
            }

            return mapField;
        }

        // Anything else, such as a plain int or string, becomes the payload of a new message of
        // the field's type.
        var result = new ReflectionMessage(field.MessageType);
        ProtoWellKnownUtils.SetWrappedFieldValue(result, value!);
        return result;
    }

    /// <summary>
    /// Enum must be matched before IComparable, because enums are comparable too. An enum is
    /// compared by its int value against the table's default int, 0. For an Int32 field, 0 equals
    /// the stored 0, so it returns true. For a String field, "" matches string.Empty.
    /// </summary>
    internal static bool IsDefaultValue(this FieldDescriptor field, object? value) =>
        value switch
        {
            IDictionary x when field.IsMap => x.Count == 0,
            IList x when field.IsRepeated => x.Count == 0,
            Enum x => ((int)(object)x).CompareTo(DefaultClrInstances[field.FieldType]) == 0,
            IComparable x => x.CompareTo(DefaultClrInstances[field.FieldType]) == 0,
            ByteString x => x.IsEmpty,
            null => true,
            _ => false
        };

    /// <summary>
    /// Map is tested before repeated because protobuf descriptors also report map fields as
    /// repeated. Message fields get null instead of an instance.
    /// </summary>
    internal static object? NewClrInstance(FieldDescriptor field)
    {
        if (field.IsMap)
        {
            return ProtoMapUtils.CreateClrInstance(field);
        }

        if (field.IsRepeated)
        {
            return ProtoRepeatedUtils.CreateClrInstance(field);
        }

        return field.FieldType != FieldType.Message ? NewClrInstance(field.FieldType) : null;
    }

    /// <summary>
    /// Several wire encodings share one CLR type. For example, Int32, SInt32 and SFixed32 all map
    /// to int, and enums are carried as their int number.
    /// </summary>
    internal static Type ClrType(this FieldType fieldType) => fieldType switch
    {
        FieldType.Double => typeof(double),
        FieldType.Float => typeof(float),
        FieldType.Int64 => typeof(long),
        FieldType.UInt64 => typeof(ulong),
        FieldType.Int32 => typeof(int),
        FieldType.Fixed64 => typeof(ulong),
        FieldType.Fixed32 => typeof(uint),
        FieldType.Bool => typeof(bool),
        FieldType.String => typeof(string),
        FieldType.Group => throw new InvalidOperationException("Deprecated Groups not supported yet."),
        FieldType.Bytes => typeof(ByteString),
        FieldType.UInt32 => typeof(uint),
        FieldType.SFixed32 => typeof(int),
        FieldType.SFixed64 => typeof(long),
        FieldType.SInt32 => typeof(int),
        FieldType.SInt64 => typeof(long),
        FieldType.Enum => typeof(int),
        FieldType.Message => typeof(ReflectionMessage),
        _ => throw new InvalidOperationException($"No clr mapping for field type {fieldType}")
    };

    /// <summary>
    /// String has no parameterless constructor, so it needs an explicit empty value, as does Bytes.
    /// </summary>
    private static object? NewClrInstance(FieldType fieldType) => fieldType switch
    {
        FieldType.String => string.Empty,
        FieldType.Bytes => ByteString.Empty,
        _ => ClrType(fieldType).NewInstance()
    };
}
