/*
 * Deep-merges JSON values from left to right. Properties of later objects overwrite earlier ones,
 * nested objects merge recursively, and any value that is not an object replaces the whole result.
 * Undefined elements are skipped, and if no input is left the result is an empty object.
 */
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Belvara.Common.Utils;

public static class JsonMerger
{
    public static JsonElement Merge(params JsonElement[] elements)
    {
        JsonNode? result = null;
        foreach (var element in elements)
        {
            if (element.ValueKind == JsonValueKind.Undefined)
            {
                continue;
            }

            var node = JsonNode.Parse(element.GetRawText());
            // For example, {"a":{"x":1}} then {"a":{"y":2},"b":3} gives {"a":{"x":1,"y":2},"b":3},
            // while an array placed between them would discard the earlier object.
            if (result is JsonObject target && node is JsonObject source)
            {
                MergeInto(target, source);
            }
            else
            {
                result = node;
            }
        }

        return result == null ? JsonUtil.EmptyObjectElement : JsonSerializer.SerializeToElement(result);
    }

    private static void MergeInto(JsonObject target, JsonObject source)
    {
        foreach (var (key, value) in source.ToList())
        {
            // A node can have only one parent, so it is detached from source before it is placed
            // in target; ToList makes removing it during the loop possible.
            source.Remove(key);
            if (target[key] is JsonObject targetChild && value is JsonObject sourceChild)
            {
                MergeInto(targetChild, sourceChild);
            }
            else
            {
                target[key] = value;
            }
        }
    }
}
