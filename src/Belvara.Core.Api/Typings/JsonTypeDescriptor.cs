/*
 * Describes the shape of a JsonElement as a type, so sample data can be described without a CLR
 * type. The element's value kind decides the CLR type, the literal TypeScript type and whether the
 * element is enumerated. Objects expose their members through JsonPropertyDescriptor, and arrays
 * expose each item as a separate tuple element.
 */
using System.Text.Json;

namespace Belvara.Core.Api.Typings;

public class JsonTypeDescriptor : ITypeDescriptor
{
    private readonly JsonElement _element;
    private readonly bool _readOnly;
    private readonly string _name;

    public JsonTypeDescriptor(JsonElement element, bool readOnly, string name)
    {
        _element = element;
        _readOnly = readOnly;
        _name = name;
    }

    public string FullName => _name;
    /// <summary>
    /// Name is always null; FullName carries the path that callers build up, such as a/b[0].
    /// </summary>
    public string? Name => null;

    /// <summary>
    /// Every JSON number maps to decimal, and objects and arrays have no CLR type.
    /// </summary>
    public Type? ClrType => _element.ValueKind switch
    {
        JsonValueKind.String => typeof(string),
        JsonValueKind.Number => typeof(decimal),
        JsonValueKind.True => typeof(bool),
        JsonValueKind.False => typeof(bool),

        _ => null
    };

    /// <summary>
    /// Only the literal kinds true, false and null get a TypeScript type; strings and numbers
    /// return null.
    /// </summary>
    public string? TypeScriptType => _element.ValueKind switch
    {
        JsonValueKind.True => "true",
        JsonValueKind.False => "false",
        JsonValueKind.Null => "null",

        _ => null
    };

    public bool IsArray => IsEnumerated;
    public bool IsList => IsEnumerated;
    public bool IsEnumerated => _element.ValueKind == JsonValueKind.Array;

    public IEnumerable<ITypeDescriptor>? GetTupleTypes()
    {
        if (IsEnumerated)
        {
            // Each item gets its own descriptor named by its index: an array at path list with two
            // items yields list[0] and list[1].
            return _element.EnumerateArray().Select((x, i) => new JsonTypeDescriptor(x, _readOnly, $"{_name}[{i}]"));
        }
        return Enumerable.Empty<ITypeDescriptor>();
    }

    public IEnumerable<IPropertyDescriptor> GetProperties()
    {
        if (_element.ValueKind == JsonValueKind.Object)
        {
            return _element.EnumerateObject().Select(jsonProperty => new JsonPropertyDescriptor(jsonProperty, _readOnly, _name));
        }

        return Enumerable.Empty<IPropertyDescriptor>();
    }
}
