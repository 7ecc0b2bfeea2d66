/*
 * Stored details of one gRPC operation, with nullable settings. It also exposes them through
 * IGrpcChannelOptions, where each unset value gets a concrete fallback.
 */
namespace Belvara.Grpc.Data.Models;

public class GrpcOperationDetail : GrpcOperationComputedDetails, IGrpcChannelOptions
{
    public string MethodFqn { get; set; } = string.Empty;
    public string? Endpoint { get; set; }
    public GrpcMode? Mode { get; set; }
    public List<GrpcMetadataEntry>? Metadata { get; set; }
    public bool? InheritedMetadataIgnored { get; set; }

    public string? ResponseJsonPath { get; set; }

    public bool? DisableServerCertificateValidation { get; set; }

    public int? MaxReceiveMessageSize { get; set; }

    public string? Timeout { get; set; }

    /// <summary>
    /// The explicit interface members turn null into defaults: an empty endpoint, Grpc mode and
    /// false for certificate validation. The public MaxReceiveMessageSize meets the interface as it
    /// is.
    /// </summary>
    string IGrpcChannelOptions.Endpoint => Endpoint ?? string.Empty;
    GrpcMode IGrpcChannelOptions.Mode => Mode ?? GrpcMode.Grpc;
    bool IGrpcChannelOptions.DisableServerCertificateValidation => DisableServerCertificateValidation ?? default;
}
