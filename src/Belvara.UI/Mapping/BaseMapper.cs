/*
 * Provides shared conversions between System.Text.Json elements, Newtonsoft raw tokens and strings
 * for the concrete mappers. It also has a reflection helper that wraps a non-generic model in its
 * generic, options-typed form.
 */
using System;
using System.Text.Json;
using Belvara.Common.Utils;
using System.Net.Http.Headers;
using Newtonsoft.Json.Linq;
using System.Net.Http;

namespace Belvara.UI.Mapping
{
    public class BaseMapper
    {
        public JRaw MapObjectToOptionalJRaw(object source)
        {
            if (source is not null)
            {
                return MapObjectToJRaw(source);
            }
            return null;
        }

        /// <summary>
        /// A JsonElement keeps its original text unchanged; any other object goes through
        /// JsonUtil.Serialize.
        /// </summary>
        public JRaw MapObjectToJRaw(object source)
        {
            if (source is JsonElement json)
            {
                return MapJsonElementToJRaw(json);
            }

            return new JRaw(JsonUtil.Serialize(source));
        }

        /// <summary>
        /// A null string gives the default JsonElement instead of being parsed.
        /// </summary>
        protected JsonElement MapOptionalStringToJsonElement(string source)
        {
            if (source is null)
                return default;

            return MapStringToJsonElement(source);
        }

        protected JsonElement MapStringToJsonElement(string source) => JsonUtil.Deserialize<JsonElement>(source);

        protected JRaw MapJsonElementToJRaw(JsonElement jsonElement) => new JRaw(jsonElement.GetRawText());

        protected string MapJsonElementToFormattedString(JsonElement source) => JsonUtil.Serialize(source);

        /// <summary>
        /// A null token, or one whose value is not a string, gives the default JsonElement.
        /// </summary>
        protected JsonElement MapJRawToJsonElement(JRaw source)
        {
            if (source?.Value is string value)
                return JsonUtil.Deserialize<JsonElement>(value);
            return default;
        }

        /// <summary>
        /// Example: genericType Certificate&lt;&gt; with optionsType X builds Certificate&lt;X&gt;.
        /// The options text is deserialized as X, or passed as null when the text is null.
        /// Activator then needs a constructor taking (instance, options), and the cast to T
        /// requires the closed type to be assignable to T.
        /// </summary>
        protected T CreateGenericInstanceWithOptions<T>(T nonGenericInstance, Type genericType, Type optionsType, string optionsAsString)
        {
            var type = genericType.MakeGenericType(optionsType);
            var options = optionsAsString is null ? null : JsonUtil.Deserialize(optionsAsString, optionsType);
            return (T)Activator.CreateInstance(type, nonGenericInstance, options);
        }
    }
}
