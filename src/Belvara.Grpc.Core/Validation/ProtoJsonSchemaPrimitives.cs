/*
 * Builds JSON Schema properties for protobuf scalar fields and supplies regular expressions for
 * their string forms. Numeric and bool fields accept either a native JSON value or a string
 * matching GetFieldRegex, through a two-branch oneOf. The two branches can never both match,
 * because one requires a string and the other does not. Bytes and string fields accept strings
 * only.
 */
using Google.Protobuf.Reflection;
using Belvara.Grpc.Core.Extensions;
using NJsonSchema;
using System.Linq;

namespace Belvara.Grpc.Core.Validation;

internal static class ProtoJsonSchemaPrimitives
{
    internal static JsonSchemaProperty BuildSchema(FieldDescriptor field)
    {
        const int multipleOf = 1;

        switch (field.FieldType)
        {
            case FieldType.Double:
            case FieldType.Float:
                // The float pattern needs at least one digit or a named value; MinLength 1 also
                // rejects an empty string.
                return new JsonSchemaProperty
                {
                    Description = field.GetComment(),
                    OneOf =
                    {
                        new JsonSchema { Type = JsonObjectType.String, Pattern = GetFieldRegex(field), MinLength = 1 },
                        new JsonSchema { Type = JsonObjectType.Number }
                    }
                };

            case FieldType.Int64:
            case FieldType.Int32:
            case FieldType.Fixed64:
            case FieldType.Fixed32:
            case FieldType.SFixed32:
            case FieldType.SFixed64:
            case FieldType.SInt32:
            case FieldType.SInt64:
                // MultipleOf 1 limits the number branch to whole numbers, so 3 passes and 3.5
                // fails.
                return new JsonSchemaProperty
                {
                    Description = field.GetComment(),
                    OneOf =
                    {
                        new JsonSchema { Type = JsonObjectType.String, Pattern = GetFieldRegex(field), MinLength = 1 },
                        new JsonSchema { Type = JsonObjectType.Number, MultipleOf = multipleOf }
                    }
                };

            case FieldType.UInt64:
            case FieldType.UInt32:
                // Unsigned types also set Minimum 0 and use a regex without a sign, so -1 fails in
                // both the number form and the string form.
                return new JsonSchemaProperty
                {
                    Description = field.GetComment(),
                    OneOf =
                    {
                        new JsonSchema { Type = JsonObjectType.String, Pattern = GetFieldRegex(field), MinLength = 1 },
                        new JsonSchema
                        {
                            Type = JsonObjectType.Number, MultipleOf = multipleOf, Minimum = decimal.Zero
                        }
                    }
                };

            case FieldType.Bool:
                return new JsonSchemaProperty
                {
                    Description = field.GetComment(),
                    OneOf =
                    {
                        new JsonSchema
                        {
                            Type = JsonObjectType.String, Enumeration = { "true", "false" }
                        },
                        new JsonSchema { Type = JsonObjectType.Boolean }
                    }
                };

            // Bytes follow the base64 alphabet with at most two trailing = characters; the pattern
            // also matches an empty string.
            case FieldType.Bytes:
                return new JsonSchemaProperty
                {
                    Type = JsonObjectType.String,
                    Pattern = GetFieldRegex(field),
                    Description = field.GetComment()
                };

            case FieldType.String:
                return new JsonSchemaProperty
                {
                    Type = JsonObjectType.String,
                    Description = field.GetComment()
                };
        }

        // Message and enum fields are handled in ProtoJsonSchemaGenerator before this method is
        // called, so only other field types, such as groups, reach this throw.
        throw new System.InvalidOperationException($"json schema generation for {field.FieldType} is not supported.");
    }

    internal static string GetFieldRegex(FieldDescriptor field)
    {
        switch (field.FieldType)
        {
            case FieldType.Double:
            case FieldType.Float:
                // Accepts decimal and exponent forms such as 1., .5 and -2e10, plus the names NaN,
                // Infinity and -Infinity.
                return @"^(-?([0-9]+(\.[0-9]*)?|\.[0-9]+)([eE][+-]?[0-9]+)?|NaN|-?Infinity)$";

            case FieldType.Int64:
            case FieldType.Int32:
            case FieldType.Fixed64:
            case FieldType.Fixed32:
            case FieldType.SFixed32:
            case FieldType.SFixed64:
            case FieldType.SInt32:
            case FieldType.SInt64:
                return @"^-?[0-9]+$";

            case FieldType.UInt64:
            case FieldType.UInt32:
                return @"^[0-9]+$";

            case FieldType.Bool:
                return @"^(true|false)$";

            case FieldType.String:
                // Used for string map keys, so they are validated through patternProperties.
                return @"^.*$";

            case FieldType.Bytes:
                return @"^[A-Za-z0-9+/]*={0,2}$";

            case FieldType.Enum:
                // Enum values become an alternation: values RED and GREEN give ^(RED|GREEN)$.
                // Protobuf identifiers hold only letters, digits and underscores, so the names
                // need no escaping.
                return @"^(" + string.Join("|", field.EnumType.Values.Select(x => x.Name)) + @")$";

            default:
                // Message and other types have no string form here; map generation then falls back
                // to AdditionalPropertiesSchema.
                return null;
        }
    }
}
