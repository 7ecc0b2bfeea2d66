/*
 * JSON helpers that all share one options object: web defaults (camelCase names, case-insensitive
 * reading, numbers read from quoted strings) plus indented output. When no type is given,
 * serialization uses the runtime type, so properties of derived types are written.
 */
using System.Text.Json;

namespace Belvara.Common.Utils;

public static class JsonUtil
{
    public static JsonSerializerOptions DefaultJsonOptions { get; } = new(JsonSerializerDefaults.Web)
    {
        WriteIndented = true,
    };

    /// <summary>
    /// Cloned so the element stays usable on its own, apart from the parsed document.
    /// </summary>
    public static JsonElement EmptyObjectElement { get; } = JsonDocument.Parse("{}").RootElement.Clone();

    /// <summary>
    /// A null value with no type is serialized as typeof(object), which gives "null".
    /// </summary>
    public static string Serialize(this object? value, Type? type = null)
        => JsonSerializer.Serialize(value, type ?? value?.GetType() ?? typeof(object), DefaultJsonOptions);

    public static Task Serialize(Stream stream, object value, Type? type)
        => JsonSerializer.SerializeAsync(stream, value, type ?? value.GetType(), DefaultJsonOptions);

    public static object? Deserialize(this string json, Type type)
        => JsonSerializer.Deserialize(json, type, DefaultJsonOptions);

    public static object? Deserialize(JsonElement element, Type type)
        => element.Deserialize(type, DefaultJsonOptions);

    public static object? Deserialize<TBase>(string json, Func<TBase, Type> concreteTypeProvider)
    {
        // Works in two passes: the JSON is first read as TBase only to pick the concrete type,
        // then read again as that type.
        var baseValue = JsonSerializer.Deserialize<TBase>(json, DefaultJsonOptions)!;
        return Deserialize(json, concreteTypeProvider(baseValue));
    }

    public static T? Deserialize<T>(string json) => JsonSerializer.Deserialize<T>(json, DefaultJsonOptions);

    public static T? Deserialize<T>(JsonElement element) => element.Deserialize<T>(DefaultJsonOptions);

    public static ValueTask<T?> Deserialize<T>(Stream stream) => JsonSerializer.DeserializeAsync<T>(stream, DefaultJsonOptions);

    public static JsonElement SerializeToElement<T>(T value)
        => JsonSerializer.SerializeToElement(value, value?.GetType() ?? typeof(T), DefaultJsonOptions);

    public static JsonElement StringKeyValuesToElement(IEnumerable<(string Key, string Value)> keyValues)
    {
        var values = new Dictionary<string, string>();
        foreach (var (key, value) in keyValues)
        {
            // A repeated key keeps its last value.
            values[key] = value;
        }

        return SerializeToElement(values);
    }
}
