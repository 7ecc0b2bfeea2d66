/*
 * Turns a protobuf message descriptor into a JSON Schema that validates the message's JSON form.
 * Building starts at the root message and walks its fields in field-number order, choosing a map,
 * array or single-value schema for each field. Message and enum types are built once and kept as
 * named definitions that fields reference. A single definitions dictionary, owned by the root
 * schema, is passed down the recursion so nested and self-referencing types share entries. Oneofs
 * become allOf constraints, and scalar fields are delegated to ProtoJsonSchemaPrimitives.
 */
using Google.Protobuf.Reflection;
using Belvara.Common.Extensions;
using Belvara.Grpc.Core.Extensions;
using Belvara.Grpc.Core.Utils;
using NJsonSchema;
using System.Collections.Generic;
using System.Text;

namespace Belvara.Grpc.Core.Validation;

public class ProtoJsonSchemaGenerator
{
    private static string _emptyJsonSchema;

    public string EmptyJsonSchema
    {
        get
        {
            // The empty object schema is serialized once and cached in a static field, so every
            // generator instance returns the same string.
            return _emptyJsonSchema ??= new JsonSchema { Type = JsonObjectType.Object }.ToJson();
        }
    }

    public string GenerateJsonSchemaForMessage(MessageDescriptor descriptor)
    {
        return BuildMessageSchema(descriptor).ToJson();
    }

    private JsonSchemaProperty NewSchemaPropertyForField(FieldDescriptor field,
        IDictionary<string, JsonSchema> definitions)
    {
        // Map fields also count as repeated in protobuf, so the map check must come first;
        // otherwise a map would be described as an array of entry messages.
        if (field.IsMap)
        {
            return BuildMapsSchema(field, definitions);
        }

        if (field.IsRepeated)
        {
            return BuildRepeatedSchema(field, definitions);
        }

        return BuildFieldSchema(field, definitions);
    }

    private JsonSchema BuildMessageSchema(MessageDescriptor messageDescriptor,
        IDictionary<string, JsonSchema> definitions = null)
    {
        // A well-known type with a prebuilt schema returns it directly without touching the
        // definitions dictionary; otherwise it is built like any other message.
        if (ProtoWellKnownUtils.IsWellKnownType(messageDescriptor)) {
            var unresolvedSchema = ProtoWellKnownJsonSchemas.GetJsonSchema(messageDescriptor);

            if (unresolvedSchema != null) {
                return unresolvedSchema;
            }
        }

        var schema = NewObjectSchema(messageDescriptor);

        // Only the root call passes null, so the root schema's own Definitions become the
        // dictionary shared by every nested type.
        definitions ??= schema.Definitions;
        var definitionId = schema.GetJsonSchemaDefinitionId();
        // Registering the message before building its fields lets a field of the same type,
        // directly or through a cycle, find this schema and reference it instead of recursing
        // without end.
        definitions[definitionId] = schema;

        BuildMessageSchemaFields(messageDescriptor, schema, definitions);

        // Removing the entry keeps the root out of its own definitions; for a nested message
        // BuildFieldSchema stores it again right after this returns. Example: for Foo with a field
        // of type Bar, Foo and Bar are each added and removed here, the caller re-adds Bar, and
        // Foo's Definitions end up holding only Bar.
        definitions.Remove(definitionId);

        return schema;
    }

    private void BuildMessageSchemaFields(MessageDescriptor messageDescriptor, JsonSchema schema,
        IDictionary<string, JsonSchema> definitions)
    {
        var propertyFields = messageDescriptor.Fields.InFieldNumberOrder();
        foreach (var field in propertyFields)
        {
            schema.Properties[field.JsonName] = NewSchemaPropertyForField(field, definitions);

            // Scalar and enum fields outside oneofs are listed as required, while message fields
            // and oneof members are not.
            if (IsFieldRequired(field) && field.ContainingOneof == null)
            {
                schema.RequiredProperties.Add(field.JsonName);
            }
        }

        var oneofFields = messageDescriptor.Oneofs;
        foreach (var oneofField in oneofFields)
        {
            // Synthetic oneofs made for proto3 optional fields come after all real oneofs in a
            // descriptor, so reaching one means no real oneofs remain.
            if (oneofField.IsSynthetic) // For proto3 optional
            {
                break;
            }

            schema.AllOf.Add(BuildOneofSchema(oneofField));
        }
    }

    private JsonSchema BuildOneofSchema(OneofDescriptor oneofDescriptor)
    {
        var schema = NewSchema(oneofDescriptor);

        foreach (var field in oneofDescriptor.Fields)
        {
            // Each branch requires one member's JSON name; since oneOf accepts exactly one
            // matching branch, the object must carry exactly one member of the oneof.
            schema.OneOf.Add(new JsonSchema { RequiredProperties = { field.JsonName } });
        }

        return schema;
    }

    private JsonSchema BuildEnumSchema(EnumDescriptor enumDescriptor)
    {
        if (enumDescriptor.FullName == ProtoConstants.WellKnownDescriptorFullNames.NullValue)
            return ProtoWellKnownJsonSchemas.NullValueSchema;

        var schema = NewObjectSchema(enumDescriptor);
        // Type is cleared so a value matches through the oneOf below, as either a value-name
        // string or its number.
        schema.Type = JsonObjectType.None;

        var enumJsonSchema = new JsonSchemaProperty
        {
            Type = JsonObjectType.Number
        };

        var nameJsonSchema = new JsonSchemaProperty
        {
            Type = JsonObjectType.String
        };

        var nameCommentsBuilder = new StringBuilder();
        var numberCommentsBuilder = new StringBuilder();

        foreach (var enumValue in enumDescriptor.Values)
        {
            nameJsonSchema.Enumeration.Add(enumValue.Name);
            enumJsonSchema.Enumeration.Add(enumValue.Number);

            var comments = enumValue.GetComment();
            if (comments != null)
            {
                // A value RED = 1 with comment "primary" adds the line "RED: primary" to the name
                // description and "1: primary" to the number description.
                nameCommentsBuilder.Append(enumValue.Name)
                    .Append(": ")
                    .AppendLine(comments);
                numberCommentsBuilder.Append(enumValue.Number)
                    .Append(": ")
                    .AppendLine(comments);
            }
        }

        nameJsonSchema.Description = nameCommentsBuilder.ToStringOrNull();
        enumJsonSchema.Description = numberCommentsBuilder.ToStringOrNull();

        schema.OneOf.Add(nameJsonSchema);
        schema.OneOf.Add(enumJsonSchema);

        return schema;
    }

    private JsonSchemaProperty BuildFieldSchema(FieldDescriptor field, IDictionary<string, JsonSchema> definitions)
    {
        switch (field.FieldType)
        {
            case FieldType.Message:
                // Message types are looked up by definition key first, so each type is built once
                // per root schema and repeated or recursive uses share one reference.
                if (!definitions.TryGetValue(field.MessageType.GetJsonSchemaDefinitionId(), out var messageSchema))
                {
                    var schema = BuildMessageSchema(field.MessageType, definitions);
                    messageSchema = definitions[schema.GetJsonSchemaDefinitionId()] = schema;
                }

                return new JsonSchemaProperty { Reference = messageSchema, Description = field.GetComment() };

            case FieldType.Enum:
                if (!definitions.TryGetValue(field.EnumType.GetJsonSchemaDefinitionId(), out var enumSchema))
                {
                    var enumJsonSchema = BuildEnumSchema(field.EnumType);
                    enumSchema = definitions[enumJsonSchema.GetJsonSchemaDefinitionId()] = enumJsonSchema;
                }

                return new JsonSchemaProperty { Reference = enumSchema, Description = field.GetComment() };
        }

        return ProtoJsonSchemaPrimitives.BuildSchema(field);
    }

    private JsonSchemaProperty BuildMapsSchema(FieldDescriptor field, IDictionary<string, JsonSchema> definitions)
    {
        var schema = new JsonSchemaProperty
        {
            Type = JsonObjectType.Object,
            AllowAdditionalProperties = false,
            Description = field.GetComment()
        };

        var keyField = ProtoMapUtils.MapKeyField(field);
        var valueField = ProtoMapUtils.MapValueField(field);
        var valueFieldSchema = BuildFieldSchema(valueField, definitions);

        // When the key type has a regex, patternProperties restricts the key strings, and because
        // additional properties are disallowed, a non-matching key is rejected. For an int32 key,
        // "12" is accepted and "a" is not.
        var pattern = ProtoJsonSchemaPrimitives.GetFieldRegex(keyField);
        if (pattern != null)
        {
            schema.PatternProperties[pattern] = valueFieldSchema;
        }
        else
        {
            schema.AdditionalPropertiesSchema = valueFieldSchema;
        }

        return schema;
    }

    private JsonSchemaProperty BuildRepeatedSchema(FieldDescriptor field, IDictionary<string, JsonSchema> definitions)
    {
        return new JsonSchemaProperty
        {
            Type = JsonObjectType.Array,
            Item = BuildFieldSchema(field, definitions),
            Description = field.GetComment()
        };
    }

    private JsonSchema NewObjectSchema(DescriptorBase descriptor)
    {
        var schema = NewSchema(descriptor);
        schema.AllowAdditionalProperties = false;
        schema.Type = JsonObjectType.Object;

        return schema;
    }

    private JsonSchema NewSchema(DescriptorBase descriptor)
    {
        return new JsonSchema
        {
            Id = descriptor.GetJsonSchemaId(),
            Title = descriptor.Name,
            Description = descriptor.GetComment()
        };
    }

    private bool IsFieldRequired(FieldDescriptor field)
    {
        return field.FieldType != FieldType.Message;
    }
}
