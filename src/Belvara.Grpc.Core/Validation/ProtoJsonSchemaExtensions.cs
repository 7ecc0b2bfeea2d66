/*
 * Derives the schema id and the definition key that name a protobuf type's JSON schema, both
 * formed by putting a fixed prefix before the descriptor's full name.
 */
using Google.Protobuf.Reflection;
using NJsonSchema;
using System;

namespace Belvara.Grpc.Core.Validation;

public static class ProtoJsonSchemaExtensions
{
    private const string JsonSchemaIdPrefix = "belvara-proto-json-schema://";
    private const string JsonSchemaDefinitionPrefix = "belvara-proto-json-schema--";

    public static string GetJsonSchemaId(this IDescriptor descriptor)
    {
        return GetJsonSchemaIdForDescriptorFullName(descriptor.FullName);
    }

    public static string GetJsonSchemaIdForDescriptorFullName(string descriptorFullname)
    {
        return JsonSchemaIdPrefix + descriptorFullname;
    }

    public static string GetJsonSchemaDefinitionId(this IDescriptor descriptor)
    {
        return JsonSchemaDefinitionPrefix + descriptor.FullName;
    }

    public static string GetJsonSchemaDefinitionId(this JsonSchema schema)
    {
        return schema.Id.Replace(JsonSchemaIdPrefix, JsonSchemaDefinitionPrefix, StringComparison.Ordinal);
    }
}
