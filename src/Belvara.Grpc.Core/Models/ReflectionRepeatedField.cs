/*
 * Wraps a protobuf RepeatedField<T> and passes almost every list, collection, parse and serialize
 * operation straight to it, while keeping the field's descriptor. The one change in behavior is
 * the non-generic IList.Add: when the descriptor says the field needs it, non-null values are
 * wrapped as reflection messages before they are stored. Clone copies the inner field and keeps
 * the same descriptor, so a clone and its source do not share one list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;
using Belvara.Grpc.Core.Utils;

namespace Belvara.Grpc.Core.Models;

public sealed class ReflectionRepeatedField<T> : IList<T>,
    ICollection<T>,
    IEnumerable<T>,
    IEnumerable,
    IList,
    ICollection,
    IDeepCloneable<ReflectionRepeatedField<T>>,
    IEquatable<ReflectionRepeatedField<T>>,
    IReadOnlyList<T>,
    IReadOnlyCollection<T>
{
    /// <summary>
    /// Computed once from the descriptor, so every IList.Add on this instance makes the same
    /// wrapping choice.
    /// </summary>
    private readonly bool _needsWrap;

    private readonly FieldDescriptor _fieldDescriptor;
    private readonly RepeatedField<T> _realRepeatedField;

    public ReflectionRepeatedField(FieldDescriptor fieldDescriptor) : this(fieldDescriptor,
        new RepeatedField<T>())
    {
    }

    /// <summary>
    /// Uses the given inner field as is; only Clone passes in a fresh copy.
    /// </summary>
    private ReflectionRepeatedField(FieldDescriptor fieldDescriptor, RepeatedField<T> realRepeatedField)
    {
        _fieldDescriptor = fieldDescriptor;
        _realRepeatedField = realRepeatedField;

        _needsWrap = ProtoWellKnownUtils.NeedsReflectionWrapping(_fieldDescriptor);
    }

    public int Capacity => _realRepeatedField.Capacity;

    public T this[int index]
    {
        get => _realRepeatedField[index];
        set => _realRepeatedField[index] = value;
    }

    public int Count => _realRepeatedField.Count;

    public bool IsReadOnly => false;

    bool IList.IsFixedSize => false;

    bool ICollection.IsSynchronized => false;

    object ICollection.SyncRoot => this;

    /// <summary>
    /// Values set through this indexer, and through IList.Insert below, reach the inner list
    /// unchanged; IList.Add is the only path that wraps.
    /// </summary>
    object IList.this[int index]
    {
        get => _realRepeatedField[index];
        set => ((IList)_realRepeatedField)[index] = value;
    }

    /// <summary>
    /// The inner field is cloned, and the copy is wrapped with the same descriptor, so changes to
    /// the clone's list leave the source unaffected.
    /// </summary>
    public ReflectionRepeatedField<T> Clone() => new(_fieldDescriptor, _realRepeatedField.Clone());

    /// <summary>
    /// This and the other codec methods let protobuf parsing and serialization work on the inner
    /// field directly.
    /// </summary>
    public void AddEntriesFrom(CodedInputStream input, FieldCodec<T> codec)
        => _realRepeatedField.AddEntriesFrom(input, codec);

    [System.Security.SecuritySafeCritical]
    public void AddEntriesFrom(ref ParseContext ctx, FieldCodec<T> codec)
        => _realRepeatedField.AddEntriesFrom(ref ctx, codec);

    public int CalculateSize(FieldCodec<T> codec) => _realRepeatedField.CalculateSize(codec);

    public void WriteTo(CodedOutputStream output, FieldCodec<T> codec)
        => _realRepeatedField.WriteTo(output, codec);

    [System.Security.SecuritySafeCritical]
    public void WriteTo(ref WriteContext ctx, FieldCodec<T> codec)
        => _realRepeatedField.WriteTo(ref ctx, codec);

    public void Add(T item) => _realRepeatedField.Add(item);

    public void Clear() => _realRepeatedField.Clear();

    public bool Contains(T item) => _realRepeatedField.Contains(item);

    public void CopyTo(T[] array, int arrayIndex) => _realRepeatedField.CopyTo(array, arrayIndex);

    public bool Remove(T item) => _realRepeatedField.Remove(item);

    public void AddRange(IEnumerable<T> values) => _realRepeatedField.AddRange(values);

    public void Add(IEnumerable<T> values) => _realRepeatedField.Add(values);

    public IEnumerator<T> GetEnumerator() => _realRepeatedField.GetEnumerator();

    /// <summary>
    /// Compares the inner field with obj as given, while the typed Equals below compares two inner
    /// fields; a null other compares the inner field with null.
    /// </summary>
    public override bool Equals(object obj) => _realRepeatedField.Equals(obj);

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public override int GetHashCode() => _realRepeatedField.GetHashCode();

    public bool Equals(ReflectionRepeatedField<T> other) => _realRepeatedField.Equals(other?._realRepeatedField);

    public int IndexOf(T item) => _realRepeatedField.IndexOf(item);

    public void Insert(int index, T item) => _realRepeatedField.Insert(index, item);

    public void RemoveAt(int index) => _realRepeatedField.RemoveAt(index);

    public override string ToString() => _realRepeatedField.ToString();

    void ICollection.CopyTo(Array array, int index) => ((IList)_realRepeatedField).CopyTo(array, index);

    /// <summary>
    /// For example, when _needsWrap is true a non-null value is replaced by
    /// ProtoClrUtils.WrapAsReflectionMessage(descriptor, value) before it is added; null values and
    /// fields that need no wrapping are added unchanged.
    /// </summary>
    int IList.Add(object value)
    {
        if (value != null && _needsWrap)
        {
            value = ProtoClrUtils.WrapAsReflectionMessage(_fieldDescriptor, value);
        }

        return ((IList)_realRepeatedField).Add(value);
    }

    bool IList.Contains(object value) => ((IList)_realRepeatedField).Contains(value);

    int IList.IndexOf(object value) => ((IList)_realRepeatedField).IndexOf(value);

    void IList.Insert(int index, object value) => ((IList)_realRepeatedField).Insert(index, value);

    void IList.Remove(object value) => ((IList)_realRepeatedField).Remove(value);
}
