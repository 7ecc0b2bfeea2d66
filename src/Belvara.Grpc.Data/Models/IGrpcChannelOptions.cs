/*
 * Settings needed to open a channel, with Mode and Endpoint never null.
 */
namespace Belvara.Grpc.Data.Models;

public interface IGrpcChannelOptions
{
    string Endpoint { get; }
    GrpcMode Mode { get; }
    bool DisableServerCertificateValidation { get; }
    int? MaxReceiveMessageSize { get; }
}
