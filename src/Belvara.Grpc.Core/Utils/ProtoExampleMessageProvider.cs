/*
 * Builds sample protobuf messages from a descriptor by walking its fields and filling each with a
 * value from the injected example-value provider. The public entry starts recursion with an empty
 * map of seen message names and level 0, and each message-typed field recurses one level deeper.
 * Any, Struct and Value get fixed hand-built contents instead of field-by-field filling. Recursion
 * yields null past ten levels or when a message type reappears at a different level, and such
 * fields are left unset. Map fields get one entry and repeated fields two items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using Google.Protobuf.WellKnownTypes;
using Belvara.Core.Api.Templating;
using Belvara.Grpc.Core.Models;

namespace Belvara.Grpc.Core.Utils;

public class ProtoExampleMessageProvider
{
    /// <summary>
    /// Only a level strictly greater than this returns null, so levels 0 through 10 are still
    /// filled.
    /// </summary>
    private const int MaxNestedLevel = 10;

    /// <summary>
    /// Static, so the first bytes value built by any instance is reused for every later bytes field
    /// in all instances.
    /// </summary>
    private static ByteString _defaultByteStringValue;
    private readonly IExampleValueProvider _exampleValueProvider;

    public ProtoExampleMessageProvider(IExampleValueProvider exampleValueProvider)
    {
        _exampleValueProvider = exampleValueProvider;
    }

    public virtual IMessage NewExampleMessage(MessageDescriptor messageDescriptor)
    {
        // At level 0 with an empty map neither null return below can be reached, so the throw
        // guards a case the private overload does not produce.
        return this.NewExampleMessage(messageDescriptor, new Dictionary<string, int>(), 0)
               ?? throw new InvalidOperationException("this should never happen");
    }

    private IMessage NewExampleMessage(MessageDescriptor messageDescriptor, IDictionary<string, int> seenDescriptors, int nestingLevel)
    {
        if (this.GetPredefinedMessage(messageDescriptor, out var predefinedMessage))
        {
            return new ReflectionMessage(messageDescriptor, predefinedMessage);
        }

        // The predefined check comes first, so well-known types are still produced below the depth
        // limit.
        if (nestingLevel > MaxNestedLevel)
        {
            return null;
        }

        // For a message A with a field of type A, A is recorded at level 0 and the nested A at
        // level 1 finds 0, so that field stays unset. Siblings of one type at the same level pass.
        // The map is shared and never cleared, so a type first met at one level is skipped
        // wherever it is later reached at another.
        if (seenDescriptors.TryGetValue(messageDescriptor.FullName, out var _) &&
            seenDescriptors[messageDescriptor.FullName] != nestingLevel)
        {
            return null;
        }

        seenDescriptors[messageDescriptor.FullName] = nestingLevel;

        var result = new ReflectionMessage(messageDescriptor);
        foreach (var field in messageDescriptor.Fields.InDeclarationOrder())
        {
            // A oneof holds one value at a time, so only its member with the lowest field number
            // is filled.
            if (field.ContainingOneof is not null && field.ContainingOneof.Fields.Min(f => f.FieldNumber) != field.FieldNumber)
            {
                continue;
            }

            var value = this.GetExampleValue(field, seenDescriptors, nestingLevel);
            // Null comes from a nested message cut off by the depth or repeat checks.
            if (value != null)
            {
                result.SetFieldValue(field, value);
            }
        }

        return result;
    }

    private dynamic GetExampleValue(FieldDescriptor field, IDictionary<string, int> seenDescriptors, int nestingLevel)
    {
        if (field.IsMap)
        {
            var keyDescriptor = field.MapKeyField();
            var valueDescriptor = field.MapValueField();
            var dict = new Dictionary<object, object>();
            // The key and value are each generated from the map entry's own key and value fields.
            dict.Add(
                this.GetRawExampleValue(keyDescriptor, seenDescriptors, nestingLevel),
                this.GetRawExampleValue(valueDescriptor, seenDescriptors, nestingLevel));

            return dict;
        }

        if (field.IsRepeated)
        {
            var list = new List<object>();
            // Nested message items are built at the same level, so the repeat check lets both
            // through.
            list.Add(this.GetRawExampleValue(field, seenDescriptors, nestingLevel));
            list.Add(this.GetRawExampleValue(field, seenDescriptors, nestingLevel));
            return list;
        }

        return this.GetRawExampleValue(field, seenDescriptors, nestingLevel);
    }

    private dynamic GetRawExampleValue(FieldDescriptor field, IDictionary<string, int> seenDescriptors, int nestingLevel)
    {
        // Strings are templated from the field name, enums use a random declared value's number or
        // 0 if none is returned, and groups are rejected.
        return field.FieldType switch
        {
            FieldType.Double => _exampleValueProvider.GetExampleValue<double>(),
            FieldType.Float => _exampleValueProvider.GetExampleValue<float>(),
            FieldType.Int64 => _exampleValueProvider.GetExampleValue<long>(),
            FieldType.UInt64 => _exampleValueProvider.GetExampleValue<ulong>(),
            FieldType.Int32 => _exampleValueProvider.GetExampleValue<int>(),
            FieldType.Fixed64 => _exampleValueProvider.GetExampleValue<ulong>(),
            FieldType.Fixed32 => _exampleValueProvider.GetExampleValue<uint>(),
            FieldType.Bool => _exampleValueProvider.GetExampleValue<bool>(),
            FieldType.String => _exampleValueProvider.GetTemplatedExampleValue(field.Name),
            FieldType.Group => throw new InvalidOperationException("groups are unsupported"),
            FieldType.Message => this.NewExampleMessage(field.MessageType, seenDescriptors, nestingLevel + 1),
            FieldType.Bytes => _defaultByteStringValue ??= ByteString.CopyFromUtf8(_exampleValueProvider.GetExampleValue<string>()),
            FieldType.UInt32 => _exampleValueProvider.GetExampleValue<uint>(),
            FieldType.SFixed32 => _exampleValueProvider.GetExampleValue<int>(),
            FieldType.SFixed64 => _exampleValueProvider.GetExampleValue<long>(),
            FieldType.SInt32 => _exampleValueProvider.GetExampleValue<int>(),
            FieldType.SInt64 => _exampleValueProvider.GetExampleValue<long>(),
            FieldType.Enum => _exampleValueProvider.GetRandomItem(field.EnumType.Values)?.Number ?? 0,
            _ => throw new InvalidOperationException($"example values for field type {field.FieldType} are not supported."),
        };
    }

    private bool GetPredefinedMessage(MessageDescriptor descriptor, [NotNullWhen(true)] out IMessage msg)
    {
        // Any other full name yields null and false, sending the caller to the generic
        // field-by-field path.
        msg = descriptor.FullName switch
        {
            "google.protobuf.Any" => Any.Pack(new StringValue {Value = _exampleValueProvider.GetExampleValue<string>()}),
            "google.protobuf.Struct" => new Struct
            {
                Fields =
                {
                    { "value1", Value.ForString(_exampleValueProvider.GetExampleValue<string>()) },
                    { "value2", Value.ForNumber(_exampleValueProvider.GetExampleValue<int>()) },
                }
            },
            "google.protobuf.Value" => Value.ForString(_exampleValueProvider.GetExampleValue<string>()),
            _ => null
        };

        return msg != null;
    }
}
