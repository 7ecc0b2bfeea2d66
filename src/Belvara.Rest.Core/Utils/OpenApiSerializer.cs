/*
 * Turns an OpenAPI parameter's example value into the key/value pairs a request carries, according
 * to the parameter's location, style and explode flag. Serialize picks the primitive, array or
 * object branch by the example's kind, and arrays and objects in the path take a separate branch.
 * Joined helpers return a single pair, while exploded forms give one pair per item or property as
 * lazy Select sequences evaluated on enumeration. Every leaf value goes through SerializeValue.
 */
using Microsoft.OpenApi.Any;
using Microsoft.OpenApi.Models;

namespace Belvara.Rest.Core.Utils;

internal static class OpenApiSerializer
{
    private const string CommaSeparator = ",";
    private const string SemicolonSeparator = ";";
    private const string EqualsSeparator = "=";
    private const string DotSeparator = ".";
    private const string SpaceSeparator = " ";
    private const string PipeSeparator = "|";

    /// <summary>
    /// Any other example kind still yields one pair, the name with an empty value, so the parameter
    /// is kept.
    /// </summary>
    public static IEnumerable<(string key, string value)> Serialize(OpenApiParameter param, IOpenApiAny exampleValue)
    {
        return exampleValue switch
        {
            IOpenApiPrimitive pv => SerializePrimitive(param, pv),
            OpenApiArray pv => SerializeArray(param, pv),
            OpenApiObject pv => SerializeObject(param, pv),
            _ => [(param.Name, string.Empty)]
        };
    }

    private static IEnumerable<(string key, string value)> SerializeObject(OpenApiParameter param, OpenApiObject exampleValue)
    {
        // https://spec.openapis.org/oas/v3.1.0.html#style-values
        if (param.In == ParameterLocation.Path)
        {
            return SerializePathObject(param, exampleValue);
        }

        // For an object {a:1, b:2} named p: form without explode and simple without explode give
        // (p, "a,1,b,2"). DeepObject gives (p[a], 1) and (p[b], 2). Exploded simple gives (p,
        // "a=1,b=2"). Any other style, such as exploded form, uses each property name as its own
        // key, giving (a, 1) and (b, 2).
        return param.Style switch
        {
            ParameterStyle.Form when !param.Explode
                => SerializeJoinedObject(param.Name, CommaSeparator, CommaSeparator, exampleValue),

            ParameterStyle.DeepObject =>
                exampleValue.Select(p =>
                    (param.Name + $"[{p.Key}]", SerializeValue(p.Value))),

            ParameterStyle.Simple when !param.Explode =>
                SerializeJoinedObject(param.Name, CommaSeparator, CommaSeparator, exampleValue),

            ParameterStyle.Simple =>
                SerializeJoinedObject(param.Name, CommaSeparator, EqualsSeparator, exampleValue),

            _ => exampleValue.Select(x => (x.Key, SerializeValue(x.Value)))
        };
    }

    private static IEnumerable<(string key, string value)> SerializeArray(OpenApiParameter param, OpenApiArray exampleValue)
    {
        // https://spec.openapis.org/oas/v3.1.0.html#style-values
        if (param.In == ParameterLocation.Path)
        {
            return SerializePathArray(param, exampleValue);
        }

        // In the default branch header arrays are always exploded into one pair per item under the
        // same name. Otherwise explode chooses between repeated pairs and one comma-joined value
        // such as (p, "3,4").
        return param.Style switch
        {
            ParameterStyle.SpaceDelimited => SerializeDelimitedArray(param.Name, SpaceSeparator, exampleValue, param.Explode),
            ParameterStyle.PipeDelimited => SerializeDelimitedArray(param.Name, PipeSeparator, exampleValue, param.Explode),
            _ => SerializeDelimitedArray(param.Name, CommaSeparator, exampleValue, param.In == ParameterLocation.Header || param.Explode)
        };
    }

    private static IEnumerable<(string key, string value)> SerializePathArray(OpenApiParameter param, OpenApiArray exampleValue)
    {
        // For items [3, 4] named id, exploded matrix yields ";id=3;id=4" because the ";id="
        // delimiter is also used as the prefix. Plain matrix gives ";id=3,4", exploded label
        // ".3.4", plain label ".3,4", and any other style "3,4", each as a single pair.
        return param.Style switch
        {
            ParameterStyle.Matrix when param.Explode =>
            SerializeJoinedDelimitedArray(param.Name, SemicolonSeparator + param.Name + EqualsSeparator, exampleValue, "", true),
            ParameterStyle.Matrix => SerializeJoinedDelimitedArray(param.Name, CommaSeparator, exampleValue, SemicolonSeparator + param.Name + EqualsSeparator),

            ParameterStyle.Label when param.Explode =>
            SerializeJoinedDelimitedArray(param.Name, DotSeparator, exampleValue, "", true),
            ParameterStyle.Label => SerializeJoinedDelimitedArray(param.Name, CommaSeparator, exampleValue, DotSeparator),

            _ => SerializeJoinedDelimitedArray(param.Name, CommaSeparator, exampleValue)
        };
    }

    private static IEnumerable<(string key, string value)> SerializePathObject(OpenApiParameter param, OpenApiObject exampleValue)
    {
        // For {a:1, b:2} named p, exploded simple gives "a=1,b=2", exploded label ".a=1.b=2" and
        // plain label ".a,1,b,2". Exploded matrix gives ";a=1;b=2", with property names in place
        // of the parameter name, plain matrix ";p=a,1,b,2", and anything else "a,1,b,2".
        return param.Style switch
        {
            ParameterStyle.Simple when param.Explode =>
                SerializeJoinedObject(param.Name, CommaSeparator, EqualsSeparator, exampleValue),

            ParameterStyle.Label when param.Explode =>
                SerializeJoinedObject(param.Name, DotSeparator, EqualsSeparator, exampleValue, "", true),

            ParameterStyle.Label =>
                SerializeJoinedObject(param.Name, CommaSeparator, CommaSeparator, exampleValue, DotSeparator),

            ParameterStyle.Matrix when param.Explode =>
                SerializeJoinedObject(param.Name, SemicolonSeparator, EqualsSeparator, exampleValue, "", true),

            ParameterStyle.Matrix =>
                SerializeJoinedObject(param.Name, CommaSeparator, CommaSeparator, exampleValue, SemicolonSeparator + param.Name + EqualsSeparator),
            _ => SerializeJoinedObject(param.Name, CommaSeparator, CommaSeparator, exampleValue)
        };
    }

    private static IEnumerable<(string key, string value)> SerializePrimitive(OpenApiParameter param, IOpenApiPrimitive exampleValue)
    {
        // Matrix and label prefixes are added whatever the parameter's location: for name id and
        // value 5, matrix gives ";id=5", label ".5", and every other style the bare "5".
        var serialized = param.Style switch
        {
            ParameterStyle.Matrix => $";{param.Name}={SerializeValue(exampleValue)}",
            ParameterStyle.Label => "." + SerializeValue(exampleValue),
            _ => SerializeValue(exampleValue)
        };
        return [(param.Name, serialized)];
    }

    private static IEnumerable<(string key, string value)> SerializeDelimitedArray(string paramName, string delimiter, IEnumerable<IOpenApiAny> data, bool explode)
    {
        if (!explode)
        {
            return SerializeJoinedDelimitedArray(paramName, delimiter, data);
        }

        return data.Select(p => (paramName, SerializeValue(p)));
    }

    private static IEnumerable<(string key, string value)> SerializeJoinedDelimitedArray(string paramName, string delimiter, IEnumerable<IOpenApiAny> data, string prefix = "", bool prefixDelimiter = false)
    {
        // With prefixDelimiter set the delimiter also goes before the first item, which is how
        // exploded label and matrix values begin with "." or ";id="; an empty array then yields
        // only that prefix.
        if (prefixDelimiter)
        {
            prefix += delimiter;
        }

        return [(paramName, prefix + string.Join(delimiter, data.Select(SerializeValue)))];
    }

    private static IEnumerable<(string key, string value)> SerializeJoinedObject(string paramName, string delimiter, string keyValueSeparator, IEnumerable<KeyValuePair<string, IOpenApiAny>> value, string prefix = "", bool prefixDelimiter = false)
    {
        if (prefixDelimiter)
        {
            prefix += delimiter;
        }

        return [(paramName, prefix + string.Join(delimiter, value.Select(x => string.Join(keyValueSeparator, x.Key, SerializeValue(x.Value)))))];
    }

    /// <summary>
    /// A null result from the conversion becomes an empty string, so every pair has a non-null
    /// value.
    /// </summary>
    private static string SerializeValue(IOpenApiAny value) => Validation.RestJsonSchemaPrimitives.ToObject(value)?.ToString() ?? string.Empty;
}
