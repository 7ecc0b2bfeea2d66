/*
 * Turns a JSON object into the Resource subclass named by its "_type" string, so one
 * Resource-typed value can come back as a Workspace, Environment, Request, GrpcRequest or
 * RequestGroup; unknown or missing kinds stay plain Resource.
 */
using Belvara.Importer.Insomnia.Models;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belvara.Importer.Insomnia.Converters;

internal class ResourceConverter : JsonConverter<Resource>
{
    public override bool CanConvert(Type t) =>
        t == typeof(Resource);

    public override Resource? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // Parses the whole value first, so "_type" can be read wherever it sits among the
        // properties.
        var element = JsonElement.ParseValue(ref reader);

        if (!element.TryGetProperty("_type", out var typeElement) || typeElement.ValueKind != JsonValueKind.String)
        {
            return element.Deserialize<Resource>();
        }

        // For example, "_type": "grpc_request" yields a GrpcRequest.
        return typeElement.GetString() switch
        {
            Workspace.Type => element.Deserialize<Workspace>(),
            "environment" => element.Deserialize<Models.Environment>(),
            "request" => element.Deserialize<Request>(),
            "grpc_request" => element.Deserialize<GrpcRequest>(),
            RequestGroup.Type => element.Deserialize<RequestGroup>(),
            _ => element.Deserialize<Resource>(),
        };
    }

    public override void Write(Utf8JsonWriter writer, Resource value, JsonSerializerOptions options)
    {
    }
}
