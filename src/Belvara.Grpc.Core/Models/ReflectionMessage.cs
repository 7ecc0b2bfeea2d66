using System.Collections;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using Belvara.Grpc.Core.Utils;

namespace Belvara.Grpc.Core.Models;

/// <summary>
/// A message of a type known only from its runtime descriptor. Values are kept by field number and
/// read and written through the codecs built from the field descriptors.
/// </summary>
public sealed class ReflectionMessage : IMessage<ReflectionMessage>
{
    private readonly Dictionary<int, object?> _values = [];
    private readonly Dictionary<string, int> _oneofCases = [];
    private UnknownFieldSet? _unknownFields;

    public ReflectionMessage(MessageDescriptor descriptor)
    {
        Descriptor = descriptor;
    }

    public ReflectionMessage(MessageDescriptor descriptor, byte[] data) : this(descriptor)
    {
        this.MergeFrom(data);
    }

    /// <summary>
    /// Copies any message of the same type, e.g. a generated one, through its wire form.
    /// </summary>
    public ReflectionMessage(MessageDescriptor descriptor, IMessage message) : this(descriptor, message.ToByteArray())
    {
    }

    public MessageDescriptor Descriptor { get; }

    public void Reset()
    {
        _values.Clear();
        _oneofCases.Clear();
        _unknownFields = null;
    }

    public object? GetFieldValue(FieldDescriptor field)
    {
        if (_values.TryGetValue(field.FieldNumber, out var value))
        {
            return value;
        }

        // Lists and maps are kept once handed out, so entries added to them stay in the message.
        value = ProtoClrUtils.NewClrInstance(field);
        if (field.IsRepeated)
        {
            _values[field.FieldNumber] = value;
        }

        return value;
    }

    public bool HasFieldValue(FieldDescriptor field) =>
        _values.TryGetValue(field.FieldNumber, out var value)
        && (field.HasPresence ? value != null : !field.IsDefaultValue(value));

    public void SetFieldValue(FieldDescriptor field, object? value)
    {
        if (field.IsMap && value is IDictionary entries)
        {
            var map = ProtoMapUtils.CreateClrInstance(field);
            // Protobuf maps and lists hold no nulls, so null entries are left out.
            foreach (DictionaryEntry entry in entries)
            {
                if (entry.Value != null)
                {
                    map[entry.Key] = entry.Value;
                }
            }

            value = map;
        }
        else if (field.IsRepeated && value is IList items)
        {
            var list = ProtoRepeatedUtils.CreateClrInstance(field);
            foreach (var item in items.OfType<object>())
            {
                list.Add(item);
            }

            value = list;
        }
        else if (value is Enum)
        {
            // Enums have no CLR type here, so their values are kept as numbers.
            value = Convert.ToInt32(value);
        }
        else if (value is not (null or ReflectionMessage) && field.FieldType == FieldType.Message)
        {
            value = ProtoClrUtils.WrapAsReflectionMessage(field, value);
        }

        if (field.ContainingOneof != null)
        {
            ClearOneofCase(field.ContainingOneof.Name);
            if (value != null)
            {
                _oneofCases[field.ContainingOneof.Name] = field.FieldNumber;
            }
        }

        if (value == null)
        {
            _values.Remove(field.FieldNumber);
        }
        else
        {
            _values[field.FieldNumber] = value;
        }
    }

    public int? GetOneofCase(string oneofName) =>
        _oneofCases.TryGetValue(oneofName, out var fieldNumber) ? fieldNumber : null;

    public void ClearOneofCase(string oneofName)
    {
        if (_oneofCases.Remove(oneofName, out var fieldNumber))
        {
            _values.Remove(fieldNumber);
        }
    }

    public void MergeFrom(ReflectionMessage message) => this.MergeFrom(message.ToByteString());

    public void MergeFrom(CodedInputStream input)
    {
        uint tag;
        while ((tag = input.ReadTag()) != 0)
        {
            var field = Descriptor.FindFieldByNumber(WireFormat.GetTagFieldNumber(tag));

            // Unknown fields, and singular fields sent with another wire type, are kept as raw bytes.
            if (field == null || (!field.IsRepeated && tag != field.Tag()))
            {
                _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
                continue;
            }

            dynamic codec = field.Codec();
            if (field.IsRepeated)
            {
                ((dynamic)GetFieldValue(field)!).AddEntriesFrom(input, codec);
            }
            else
            {
                SetFieldValue(field, codec.Read(input));
            }
        }
    }

    public void WriteTo(CodedOutputStream output)
    {
        foreach (var (field, values) in GetWrittenFields())
        {
            values.WriteTo(output, (dynamic)field.Codec());
        }

        _unknownFields?.WriteTo(output);
    }

    public int CalculateSize()
    {
        var size = 0;
        foreach (var (field, values) in GetWrittenFields())
        {
            size += (int)values.CalculateSize((dynamic)field.Codec());
        }

        return size + (_unknownFields?.CalculateSize() ?? 0);
    }

    public ReflectionMessage Clone() => new(Descriptor, this.ToByteArray());

    public bool Equals(ReflectionMessage? other) =>
        other != null && other.Descriptor == Descriptor && other.ToByteString().Equals(this.ToByteString());

    public override bool Equals(object? obj) => Equals(obj as ReflectionMessage);

    public override int GetHashCode() => this.ToByteString().GetHashCode();

    /// <summary>
    /// Fields in number order, as protobuf writes them; fields without presence are left out while
    /// they hold their default value. A singular value goes out as a list of one, because the
    /// codec's own single-value writer skips default values, which fields with presence need.
    /// </summary>
    private IEnumerable<(FieldDescriptor Field, dynamic Values)> GetWrittenFields() =>
        Descriptor.Fields.InFieldNumberOrder()
            .Where(HasFieldValue)
            .Select(f => (f, f.IsRepeated ? _values[f.FieldNumber]! : ToSingleItemList(f, _values[f.FieldNumber]!)));

    private static IList ToSingleItemList(FieldDescriptor field, object value)
    {
        var list = ProtoRepeatedUtils.CreateClrInstance(field);
        list.Add(value);
        return list;
    }
}
