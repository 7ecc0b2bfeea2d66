/*
 * Converts in both directions between OpenAPI "any" values and plain CLR objects, recursing into
 * arrays and objects, and holds the JSON schema type names as constants.
 */
using Microsoft.OpenApi.Any;
using System.Collections;

namespace Belvara.Rest.Core.Validation
{
    internal static class RestJsonSchemaPrimitives
    {
        internal const string ObjectType = "object";
        internal const string StringType = "string";
        internal const string IntegerType = "integer";
        internal const string NumberType = "number";
        internal const string ArrayType = "array";
        internal const string BooleanType = "boolean";

        /// <summary>
        /// Arrays become List of object and objects become a Dictionary keyed by property name,
        /// with children converted recursively. Any kind not listed, including OpenApiNull, maps to
        /// null.
        /// </summary>
        internal static object? ToObject(this IOpenApiAny any)
        {
            return any switch
            {
                OpenApiInteger integer => integer.Value,
                OpenApiFloat flt => flt.Value,
                OpenApiDouble dbl => dbl.Value,
                OpenApiBoolean boolean => boolean.Value,
                OpenApiLong lng => lng.Value,
                OpenApiString ostring => ostring.Value,
                OpenApiArray array => array.Select(x => x.ToObject()).ToList(),
                OpenApiObject obj => obj.ToDictionary(x => x.Key, x => x.Value?.ToObject()),
                _ => null,
            };
        }

        /// <summary>
        /// Case order matters: string and IDictionary both implement IEnumerable, so they must be
        /// matched before the IEnumerable case, or a string would become an array of chars. Null
        /// and unlisted types such as decimal or short fall through to OpenApiNull. For example, a
        /// dictionary holding a to 1 and b to a two-element list becomes an OpenApiObject with an
        /// OpenApiInteger and an OpenApiArray.
        /// </summary>
        internal static IOpenApiAny ToOpenApiAny(this object? obj)
        {
            return obj switch
            {
                int intValue => new OpenApiInteger(intValue),
                float floatValue => new OpenApiFloat(floatValue),
                double doubleValue => new OpenApiDouble(doubleValue),
                bool boolValue => new OpenApiBoolean(boolValue),
                long longValue => new OpenApiLong(longValue),
                string strValue => new OpenApiString(strValue),
                IDictionary dict => ToOpenApiObject(dict),
                IEnumerable enumerable => ToOpenApiArray(enumerable),
                _ => new OpenApiNull()
            };
        }

        private static OpenApiArray ToOpenApiArray(IEnumerable enumerable)
        {
            var openApiArray = new OpenApiArray();
            // Cast of object boxes non-generic items, so a List of int yields OpenApiInteger
            // elements.
            openApiArray.AddRange(enumerable.Cast<object>().Select(item => ToOpenApiAny(item)));
            return openApiArray;
        }

        private static OpenApiObject ToOpenApiObject(IDictionary dict)
        {
            var openApiObject = new OpenApiObject();
            foreach (DictionaryEntry entry in dict)
            {
                // Each key is cast to string, so a dictionary with non-string keys throws
                // InvalidCastException.
                openApiObject.Add((string)entry.Key, ToOpenApiAny(entry.Value));
            }
            return openApiObject;
        }
    }
}
