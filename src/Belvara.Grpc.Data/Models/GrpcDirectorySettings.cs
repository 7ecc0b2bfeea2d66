/*
 * Per-directory gRPC settings; every member is nullable, so each setting can stay unset.
 */
namespace Belvara.Grpc.Data.Models;

public class GrpcDirectorySettings
{
    public string? Endpoint { get; set; }
    public GrpcMode? Mode { get; set; }
    public List<GrpcMetadataEntry>? Metadata { get; set; }
    public bool? InheritedMetadataIgnored { get; set; }

    public bool? DisableServerCertificateValidation { get; set; }

    public int? MaxReceiveMessageSize { get; set; }

    public string? Timeout { get; set; }
}
