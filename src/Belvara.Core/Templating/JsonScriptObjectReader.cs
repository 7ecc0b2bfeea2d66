/*
 * Converts System.Text.Json elements into Scriban values, merging a JSON object into a new or
 * existing script object.
 */
using System.Text.Json;
using Scriban.Runtime;

namespace Belvara.Core.Templating;

internal static class JsonScriptObjectReader
{
	/// <summary>
	/// Undefined or null JSON leaves the object untouched, and any other non-object kind throws.
	/// When a property names an existing ScriptObject and the JSON value is also an object, the two
	/// are merged recursively instead of replaced, so sibling members keep their values.
	/// </summary>
	internal static IScriptObject ReadObject(
		JsonElement jsonElement,
		IScriptObject? scriptObject = null)
	{
		scriptObject ??= new ScriptObject();
		if (jsonElement.ValueKind is JsonValueKind.Undefined or JsonValueKind.Null)
		{
			return scriptObject;
		}

		if (jsonElement.ValueKind != JsonValueKind.Object)
		{
			throw new JsonException("Expected object kind");
		}

		foreach (var item in jsonElement.EnumerateObject())
		{
			if (scriptObject.TryGetValue(item.Name, out var scriptObjValue)
			    && scriptObjValue is ScriptObject valueScriptObject
			    && item.Value.ValueKind == JsonValueKind.Object)
			{
				_ = ReadObject(item.Value, valueScriptObject);
			}
			else
			{
				scriptObject.SetValue(item.Name, Read(item.Value), readOnly: false);
			}
		}

		return scriptObject;
	}

	internal static object? Read(JsonElement jsonElement)
	{
		// Numbers become decimal. Nested objects reached here always get a fresh ScriptObject,
		// with no merging.
		return jsonElement.ValueKind switch
		{
			JsonValueKind.False => false,
			JsonValueKind.True => true,
			JsonValueKind.Null => null,
			JsonValueKind.Undefined => null,
			JsonValueKind.String => jsonElement.GetString(),
			JsonValueKind.Number => jsonElement.GetDecimal(),
			JsonValueKind.Object => ReadObject(jsonElement),
			JsonValueKind.Array => ReadArray(jsonElement),
			var _ => throw new ArgumentException(
				$"Cannot handle a JSON element with kind {jsonElement.ValueKind}")
		};
	}

	private static ScriptArray ReadArray(JsonElement element)
	{
		var scriptArray = new ScriptArray();
		foreach (var obj in element.EnumerateArray())
		{
			scriptArray.Add(Read(obj));
		}

		return scriptArray;
	}
}
