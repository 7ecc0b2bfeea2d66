using System.Collections;
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;
using Belvara.Grpc.Core.Utils;

namespace Belvara.Grpc.Core.Models;

/// <summary>
/// Wraps a MapField&lt;TKey, TValue&gt; and forwards almost every member to it. The only added
/// behaviour is in the non-generic IDictionary setters, which wrap raw values of well-known types.
/// </summary>
public sealed class ReflectionMapField<TKey, TValue> : IDictionary<TKey, TValue>,
    IDictionary,
    IDeepCloneable<ReflectionMapField<TKey, TValue>>,
    IEquatable<ReflectionMapField<TKey, TValue>>
{
    private readonly bool _needsWrap;

    private readonly FieldDescriptor _fieldDescriptor;
    private readonly FieldDescriptor _valueFieldDescriptor;
    private readonly MapField<TKey, TValue> _realMapField;

    public ReflectionMapField(FieldDescriptor fieldDescriptor) : this(fieldDescriptor, new MapField<TKey, TValue>())
    {
    }

    private ReflectionMapField(FieldDescriptor fieldDescriptor, MapField<TKey, TValue> realMapField)
    {
        _fieldDescriptor = fieldDescriptor;
        _valueFieldDescriptor = fieldDescriptor.MapValueField();
        _realMapField = realMapField;
        _needsWrap = ProtoWellKnownUtils.NeedsReflectionWrapping(_valueFieldDescriptor);
    }

    public TValue this[TKey key]
    {
        get => _realMapField[key];
        set => _realMapField[key] = value;
    }

    object? IDictionary.this[object key]
    {
        get => ((IDictionary)_realMapField)[key];
        set => ((IDictionary)_realMapField)[key] = Wrap(value);
    }

    public ICollection<TKey> Keys => _realMapField.Keys;

    public ICollection<TValue> Values => _realMapField.Values;

    ICollection IDictionary.Keys => ((IDictionary)_realMapField).Keys;

    ICollection IDictionary.Values => ((IDictionary)_realMapField).Values;

    public int Count => _realMapField.Count;

    public bool IsReadOnly => false;

    bool IDictionary.IsFixedSize => false;

    bool ICollection.IsSynchronized => false;

    object ICollection.SyncRoot => this;

    public ReflectionMapField<TKey, TValue> Clone() => new(_fieldDescriptor, _realMapField.Clone());

    public void AddEntriesFrom(CodedInputStream input, MapField<TKey, TValue>.Codec codec)
        => _realMapField.AddEntriesFrom(input, codec);

    public void WriteTo(CodedOutputStream output, MapField<TKey, TValue>.Codec codec)
        => _realMapField.WriteTo(output, codec);

    public int CalculateSize(MapField<TKey, TValue>.Codec codec) => _realMapField.CalculateSize(codec);

    public void Add(TKey key, TValue value) => _realMapField.Add(key, value);

    public void Add(KeyValuePair<TKey, TValue> item) => _realMapField.Add(item.Key, item.Value);

    void IDictionary.Add(object key, object? value) => ((IDictionary)_realMapField).Add(key, Wrap(value));

    public bool ContainsKey(TKey key) => _realMapField.ContainsKey(key);

    public bool Remove(TKey key) => _realMapField.Remove(key);

    public bool TryGetValue(TKey key, out TValue value) => _realMapField.TryGetValue(key, out value!);

    public void Clear() => _realMapField.Clear();

    public bool Contains(KeyValuePair<TKey, TValue> item) => ((ICollection<KeyValuePair<TKey, TValue>>)_realMapField).Contains(item);

    bool IDictionary.Contains(object key) => ((IDictionary)_realMapField).Contains(key);

    public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        => ((ICollection<KeyValuePair<TKey, TValue>>)_realMapField).CopyTo(array, arrayIndex);

    void ICollection.CopyTo(Array array, int index) => ((ICollection)_realMapField).CopyTo(array, index);

    public bool Remove(KeyValuePair<TKey, TValue> item) => ((ICollection<KeyValuePair<TKey, TValue>>)_realMapField).Remove(item);

    void IDictionary.Remove(object key) => ((IDictionary)_realMapField).Remove(key);

    public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() => _realMapField.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    IDictionaryEnumerator IDictionary.GetEnumerator() => ((IDictionary)_realMapField).GetEnumerator();

    public override bool Equals(object? obj) => Equals(obj as ReflectionMapField<TKey, TValue>);

    public bool Equals(ReflectionMapField<TKey, TValue>? other) => _realMapField.Equals(other?._realMapField);

    public override int GetHashCode() => _realMapField.GetHashCode();

    public override string ToString() => _realMapField.ToString();

    /// <summary>
    /// Null and values of fields that need no wrapping go in unchanged.
    /// </summary>
    private object? Wrap(object? value) =>
        value != null && _needsWrap ? ProtoClrUtils.WrapAsReflectionMessage(_valueFieldDescriptor, value) : value;
}
