/*
 * Options for importing through server reflection. The JSON keeps the endpoint, certificate flag
 * and IDs; mode and message size are fixed and left out.
 */
using System.Text.Json.Serialization;

namespace Belvara.Grpc.Data.Models.Importer;

public class GrpcServerReflectionImporterOptions : IGrpcChannelOptions
{
    public string Endpoint { get; set; } = string.Empty;

    public bool? DisableServerCertificateValidation { get; set; } = null;

    public Guid? ClientCertificateId { get; set; }

    /// <summary>
    /// JsonIgnore keeps this fixed value out of stored options.
    /// </summary>
    [JsonIgnore] public GrpcMode Mode => GrpcMode.Grpc;

    bool IGrpcChannelOptions.DisableServerCertificateValidation => DisableServerCertificateValidation ?? default;
    /// <summary>
    /// Reflection options never set a receive size, so this is always null.
    /// </summary>
    public int? MaxReceiveMessageSize => null;

    public Guid? AuthId { get; set; }

    /// <summary>
    /// MemberwiseClone copies each field; every field here is a string, nullable bool or nullable
    /// Guid.
    /// </summary>
    public GrpcServerReflectionImporterOptions ShallowCopy()
    {
        return (GrpcServerReflectionImporterOptions)MemberwiseClone();
    }
}
