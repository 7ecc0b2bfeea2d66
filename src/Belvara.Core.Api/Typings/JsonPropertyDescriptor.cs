/*
 * Describes one property of a JSON object, deriving its type from the property's value. The
 * read-only flag is passed on to nested descriptors.
 */
using System.Reflection;
using System.Text.Json;

namespace Belvara.Core.Api.Typings;

public class JsonPropertyDescriptor : IPropertyDescriptor
{
    private readonly JsonProperty _jsonProperty;
    private readonly bool _readOnly;
    private readonly string _parentName;

    public JsonPropertyDescriptor(JsonProperty jsonProperty, bool readOnly, string parentName)
    {
        _jsonProperty = jsonProperty;
        _readOnly = readOnly;
        _parentName = parentName;
    }

    public string Name => _jsonProperty.Name;
    public bool CanRead => true;
    public bool CanWrite => !_readOnly;

    /// <summary>
    /// Nullable only when the value itself is null or undefined; any other value, including an
    /// empty string, counts as NotNull.
    /// </summary>
    public NullabilityState Nullability =>
        _jsonProperty.Value.ValueKind is JsonValueKind.Undefined or JsonValueKind.Null
            ? NullabilityState.Nullable
            : NullabilityState.NotNull;
    /// <summary>
    /// The path is extended with the property name, so property b under parent a gets the name a/b.
    /// </summary>
    public ITypeDescriptor GetPropertyType() => new JsonTypeDescriptor(_jsonProperty.Value, _readOnly, _parentName + "/" + Name);
}
