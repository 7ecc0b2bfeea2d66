/*
 * Builds a sample value from an OpenAPI schema by recursing through its properties and items,
 * preferring the schema's own example and otherwise asking the injected provider for a value by
 * schema type or enum. Objects become dictionaries and arrays two-item arrays. Recursion stops
 * past depth ten and at schemas met again at another depth, leaving null in their place.
 */
using Belvara.Core.Api.Templating;
using Belvara.Rest.Core.Validation;
using Microsoft.OpenApi.Models;

namespace Belvara.Rest.Core.Utils;

public class RestExampleContentProvider
{
    private const int MaxNestedLevel = 10;

    private readonly IExampleValueProvider _exampleValueProvider;

    public RestExampleContentProvider(
        IExampleValueProvider exampleValueProvider)
    {
        _exampleValueProvider = exampleValueProvider;
    }

    public object NewExampleContent(OpenApiSchema schema)
    {
        // A null result at the top, which can come only from the enum conversion or the value
        // provider, becomes InvalidOperationException.
        return NewExampleContent(schema, new Dictionary<OpenApiSchema, int>(), 0)
               ?? throw new InvalidOperationException("this should never happen");
    }

    private object? NewExampleContent(OpenApiSchema schema,
        IDictionary<OpenApiSchema, int> seenSchemas,
        int nestingLevel,
        string? fieldName = null)
    {
        if (nestingLevel > MaxNestedLevel)
        {
            return null;
        }

        // seenSchemas records the depth at which each schema was last reached. Meeting it again at
        // the same depth, as with the two array items, is allowed, while any other depth, whether
        // from a cycle or from an unrelated branch, yields null.
        if (seenSchemas.TryGetValue(schema, out var seenLevel) && seenLevel != nestingLevel)
        {
            // cyclic dependency somewhere ... do not serialize
            return null;
        }

        seenSchemas[schema] = nestingLevel;

        if (schema.Example is { } example && RestJsonSchemaPrimitives.ToObject(example) is {} exampleObject)
        {
            return exampleObject;
        }

        if (schema.Type == "object" || schema.Properties.Count > 0 || schema.AllOf.Count > 0)
        {
            // Properties of the schema itself and of its direct allOf members are merged into one
            // dictionary; a later duplicate name overwrites an earlier one.
            var properties = new[] { schema }.Concat(schema.AllOf)
                .SelectMany(s => s.Properties);

            var dictionary = new Dictionary<string, object?>();
            foreach (var (name, propertySchema) in properties)
            {
                dictionary[name] = NewExampleContent(propertySchema, seenSchemas, nestingLevel + 1, name);
            }

            return dictionary;
        }

        if (schema.Type == "array")
        {
            if (schema.Items == null)
            {
                return Array.Empty<string>();
            }

            // always array with exactly 2 items
            return new[] { NewExampleContent(schema.Items, seenSchemas, nestingLevel + 1), NewExampleContent(schema.Items, seenSchemas, nestingLevel + 1) };
        }

        if (schema.Enum.Count > 0)
        {
            // fixed value
            return RestJsonSchemaPrimitives.ToObject(_exampleValueProvider.GetRandomItem(schema.Enum));
        }

        // Only string fields receive the property name, so the provider can template by field;
        // array items pass none.
        return schema.Type switch
        {
            "integer" => _exampleValueProvider.GetExampleValue<int>(),
            "int" => _exampleValueProvider.GetExampleValue<int>(),
            "number" => _exampleValueProvider.GetExampleValue<double>(),
            "string" => _exampleValueProvider.GetTemplatedExampleValue(fieldName),
            "boolean" => _exampleValueProvider.GetExampleValue<bool>(),
            _ => _exampleValueProvider.GetExampleValue<string>()
        };
    }
}
