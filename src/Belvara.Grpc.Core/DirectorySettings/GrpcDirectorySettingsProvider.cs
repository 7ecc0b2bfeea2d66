using Belvara.Core.Api.DirectorySettings;
using Belvara.Data.Api.Models;
using Belvara.Grpc.Data;
using Belvara.Grpc.Data.Models;

namespace Belvara.Grpc.Core.DirectorySettings;

/// <summary>
/// Settings are merged from parent to child: a later value wins, and metadata adds up unless a
/// directory ignores the inherited entries.
/// </summary>
public class GrpcDirectorySettingsProvider : IDirectorySettingsProvider<GrpcDirectorySettings, GrpcOperationDetail, GrpcRequest>
{
    public string InvokerName => GrpcConstants.InvokerName;

    public GrpcDirectorySettings? Merge(IEnumerable<GrpcDirectorySettings> options)
    {
        var merged = new GrpcDirectorySettings();
        foreach (var settings in options)
        {
            merged.Endpoint = string.IsNullOrEmpty(settings.Endpoint) ? merged.Endpoint : settings.Endpoint;
            merged.Mode = settings.Mode ?? merged.Mode;
            merged.Metadata = Combine(merged.Metadata, settings.Metadata, settings.InheritedMetadataIgnored);
            merged.DisableServerCertificateValidation = settings.DisableServerCertificateValidation ?? merged.DisableServerCertificateValidation;
            merged.MaxReceiveMessageSize = settings.MaxReceiveMessageSize ?? merged.MaxReceiveMessageSize;
            merged.Timeout = string.IsNullOrEmpty(settings.Timeout) ? merged.Timeout : settings.Timeout;
        }

        return merged;
    }

    /// <summary>
    /// Only fields the operation leaves unset are filled; inherited metadata goes before the
    /// operation's own entries.
    /// </summary>
    public void ApplyDirectorySettings(IOperationWithDetail<GrpcOperationDetail, GrpcRequest> operation, GrpcDirectorySettings mergedDirectoryOptions)
    {
        var details = operation.Details;
        if (string.IsNullOrEmpty(details.Endpoint))
        {
            details.Endpoint = mergedDirectoryOptions.Endpoint;
        }

        if (string.IsNullOrEmpty(details.Timeout))
        {
            details.Timeout = mergedDirectoryOptions.Timeout;
        }

        details.Mode ??= mergedDirectoryOptions.Mode;
        details.Metadata = Combine(mergedDirectoryOptions.Metadata, details.Metadata, details.InheritedMetadataIgnored);
        details.DisableServerCertificateValidation ??= mergedDirectoryOptions.DisableServerCertificateValidation;
        details.MaxReceiveMessageSize ??= mergedDirectoryOptions.MaxReceiveMessageSize;
    }

    private static List<GrpcMetadataEntry>? Combine(List<GrpcMetadataEntry>? inherited, List<GrpcMetadataEntry>? own, bool? inheritedIgnored)
    {
        if (inheritedIgnored == true || inherited == null)
        {
            return own;
        }

        return own == null ? [.. inherited] : [.. inherited, .. own];
    }
}
