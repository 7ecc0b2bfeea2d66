using System.Collections;
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;
using Belvara.Grpc.Core.Utils;

namespace Belvara.Grpc.Core.Models;

/// <summary>
/// Wraps a MapField&lt;TKey, TValue&gt; as the non-generic IDictionary that Google.Protobuf's JSON
/// parser and formatter use, plus the wire methods ReflectionMessage calls. The only added
/// behaviour is in the setters, which wrap raw values of well-known types.
/// </summary>
public sealed class ReflectionMapField<TKey, TValue> : IDictionary
{
    private readonly bool _needsWrap;

    private readonly FieldDescriptor _valueFieldDescriptor;
    private readonly MapField<TKey, TValue> _realMapField = new();

    public ReflectionMapField(FieldDescriptor fieldDescriptor)
    {
        _valueFieldDescriptor = fieldDescriptor.MapValueField();
        _needsWrap = ProtoWellKnownUtils.NeedsReflectionWrapping(_valueFieldDescriptor);
    }

    public object? this[object key]
    {
        get => RealDictionary[key];
        set => RealDictionary[key] = Wrap(value);
    }

    public ICollection Keys => RealDictionary.Keys;

    public ICollection Values => RealDictionary.Values;

    public int Count => _realMapField.Count;

    public bool IsReadOnly => false;

    bool IDictionary.IsFixedSize => false;

    bool ICollection.IsSynchronized => false;

    object ICollection.SyncRoot => this;

    private IDictionary RealDictionary => _realMapField;

    public void AddEntriesFrom(CodedInputStream input, MapField<TKey, TValue>.Codec codec)
        => _realMapField.AddEntriesFrom(input, codec);

    public void WriteTo(CodedOutputStream output, MapField<TKey, TValue>.Codec codec)
        => _realMapField.WriteTo(output, codec);

    public int CalculateSize(MapField<TKey, TValue>.Codec codec) => _realMapField.CalculateSize(codec);

    public void Add(object key, object? value) => RealDictionary.Add(key, Wrap(value));

    public bool Contains(object key) => RealDictionary.Contains(key);

    public void Remove(object key) => RealDictionary.Remove(key);

    public void Clear() => _realMapField.Clear();

    void ICollection.CopyTo(Array array, int index) => RealDictionary.CopyTo(array, index);

    public IDictionaryEnumerator GetEnumerator() => RealDictionary.GetEnumerator();

    /// <summary>
    /// As in MapField, the non-generic enumerator yields KeyValuePair items, not DictionaryEntry.
    /// </summary>
    IEnumerator IEnumerable.GetEnumerator() => ((IEnumerable)_realMapField).GetEnumerator();

    /// <summary>
    /// Null and values of fields that need no wrapping go in unchanged.
    /// </summary>
    private object? Wrap(object? value) =>
        value != null && _needsWrap ? ProtoClrUtils.WrapAsReflectionMessage(_valueFieldDescriptor, value) : value;
}
