/*
 * Supplies JSON schemas for protobuf well-known types, describing the shape each takes in
 * protobuf's JSON mapping rather than its message fields. GetJsonSchema resolves a message
 * descriptor in one of two ways. Wrapper types get a schema built from their wrapped field. Other
 * messages are looked up by full name in a fixed table, and types not in the table yield null.
 * NullValue is kept as a separate public schema because it is an enum and so cannot be reached
 * through a MessageDescriptor.
 */
using Google.Protobuf.Reflection;
using Google.Protobuf.WellKnownTypes;
using Belvara.Grpc.Core.Resources;
using Belvara.Grpc.Core.Utils;
using NJsonSchema;
using Schema = NJsonSchema.JsonSchema;

namespace Belvara.Grpc.Core.Validation;

internal static class ProtoWellKnownJsonSchemas
{
    /// <summary>
    /// The id is derived from the full name string, because no descriptor object is used for this
    /// enum here.
    /// </summary>
    public static readonly Schema NullValueSchema = new()
    {
        Id = ProtoJsonSchemaExtensions.GetJsonSchemaIdForDescriptorFullName("google.protobuf.NullValue"),
        Type = JsonObjectType.Null,
    };

    private static readonly IReadOnlyDictionary<string, Schema?> Schemas = new Dictionary<string, NJsonSchema.JsonSchema?>
    {
        [Timestamp.Descriptor.FullName] = new()
        {
            Id = ProtoJsonSchemaExtensions.GetJsonSchemaId(Timestamp.Descriptor),
            Type = JsonObjectType.String,
            Title = Strings.JsonSchema_WellKnownTypes_TimeStamp_Title,
            Description = Strings.JsonSchema_WellKnownTypes_TimeStamp_Description,
            Example = "1970-12-10T11:15:22Z",
            Pattern = @"^([0-9]{4}-[01][0-9]-[0-3][0-9]T[012][0-9]:[0-5][0-9]:[0-5][0-9])(\.[0-9]{1,9})?((Z|[+-][0-1][0-9]:[0-5][0-9]))$",
        },
        [Duration.Descriptor.FullName] = new()
        {
            Id = ProtoJsonSchemaExtensions.GetJsonSchemaId(Duration.Descriptor),
            Type = JsonObjectType.String,
            Title = Strings.JsonSchema_WellKnownTypes_Duration_Title,
            Description = Strings.JsonSchema_WellKnownTypes_Duration_Description,
            Example = "15.2s",
            Pattern = @"^-?([0-9]{1,12})(\.[0-9]{1,9})?s",
        },
        [FieldMask.Descriptor.FullName] = new()
        {
            Id = ProtoJsonSchemaExtensions.GetJsonSchemaId(FieldMask.Descriptor),
            Type = JsonObjectType.String,
            Title = Strings.JsonSchema_WellKnownTypes_FieldMask_Title,
            Description = Strings.JsonSchema_WellKnownTypes_FieldMask_Description,
            Example = "user.display_name,user.first_name",
        },
        [Struct.Descriptor.FullName] = new()
        {
            Id = ProtoJsonSchemaExtensions.GetJsonSchemaId(Struct.Descriptor),
            Type = JsonObjectType.Object,
            AllowAdditionalProperties = true,
            Title = Strings.JsonSchema_WellKnownTypes_Struct_Title,
            Description = Strings.JsonSchema_WellKnownTypes_Struct_Description,
        },
        [ListValue.Descriptor.FullName] = new()
        {
            Id = ProtoJsonSchemaExtensions.GetJsonSchemaId(ListValue.Descriptor),
            Type = JsonObjectType.Array,
            AllowAdditionalItems = true,
            AllowAdditionalProperties = false,
        },
        [Value.Descriptor.FullName] = new()
        {
            Id = ProtoJsonSchemaExtensions.GetJsonSchemaId(Value.Descriptor),
            OneOf =
            {
                new Schema { Type = JsonObjectType.Array, AllowAdditionalItems = true },
                new Schema { Type = JsonObjectType.Object, AllowAdditionalProperties = true },
                new Schema { Type = JsonObjectType.String },
                new Schema { Type = JsonObjectType.Boolean },
                new Schema { Type = JsonObjectType.Number },
                new Schema { Type = JsonObjectType.Null },
            },
        },
        [Any.Descriptor.FullName] = new NJsonSchema.JsonSchema
        {
            Id = ProtoJsonSchemaExtensions.GetJsonSchemaId(Any.Descriptor),
            Type = JsonObjectType.Object,
            Title = Strings.JsonSchema_WellKnownTypes_Any_Title,
            Description = Strings.JsonSchema_WellKnownTypes_Any_Description,
            Properties =
            {
                ["@type"] = new JsonSchemaProperty
                {
                    Type = JsonObjectType.String,
                    MinLength = 1,
                },
            },
            AllowAdditionalProperties = true,
        },
    };

    /// <summary>
    /// The wrapper check comes first because wrapper types are not in the table.
    /// </summary>
    internal static Schema? GetJsonSchema(MessageDescriptor descriptor) =>
        descriptor.IsWrapperType() ? GetWrapperSchema(descriptor) : Schemas.GetValueOrDefault(descriptor.FullName);

    private static JsonSchemaProperty GetWrapperSchema(MessageDescriptor descriptor)
    {
        // The schema is built from the wrapper's wrapped field alone.
        var schema = ProtoJsonSchemaPrimitives.BuildSchema(descriptor.GetWrappedField());
        // The id is replaced with the wrapper's own id, so the schema is identified as the wrapper
        // type rather than as its wrapped field.
        schema.Id = descriptor.GetJsonSchemaId();
        return schema;
    }
}
