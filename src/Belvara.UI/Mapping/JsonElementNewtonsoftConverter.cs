/*
 * Lets Newtonsoft.Json read and write System.Text.Json JsonElement values as embedded JSON.
 */
using System;
using System.Text.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Belvara.Common.Utils;

namespace Belvara.UI.Mapping
{
    public class JsonElementNewtonsoftConverter : JsonConverter<JsonElement>
    {
        public override void WriteJson(JsonWriter writer, JsonElement value, Newtonsoft.Json.JsonSerializer serializer)
        {
            // Writes the element's text verbatim, without re-serializing it.
            writer.WriteRawValue(value.GetRawText());
        }

        public override JsonElement ReadJson(JsonReader reader, Type objectType, JsonElement existingValue, bool hasExistingValue, Newtonsoft.Json.JsonSerializer serializer)
        {
            // The token is read as a raw value; a token whose value is not a string gives the
            // default JsonElement.
            if (serializer.Deserialize<JRaw>(reader) is JValue rawJson && rawJson.Value is string dataAsString)
                return JsonUtil.Deserialize<JsonElement>(dataAsString);
            return default;
        }
    }
}
