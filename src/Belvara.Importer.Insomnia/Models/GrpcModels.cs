/*
 * Deserialization shapes for an imported gRPC request resource: its URL, proto method name,
 * metadata headers and the body's JSON text.
 */
using System.Text.Json.Serialization;

namespace Belvara.Importer.Insomnia.Models;

internal class GrpcRequest : Resource
{
  internal const string Type = "grpc_request";

  [JsonPropertyName("url")]
  public string? Url { get; set; }

  [JsonPropertyName("protoMethodName")]
  public string? ProtoMethodName { get; set; }

  [JsonPropertyName("body")]
  public GrpcBody? Body { get; set; }

  /// <summary>
  /// Defaults to an empty list when the JSON omits it.
  /// </summary>
  [JsonPropertyName("metadata")]
  public List<Header> Metadata { get; set; } = [];
}

internal class GrpcBody
{
  [JsonPropertyName("text")]
  public string? Text { get; set; }
}
