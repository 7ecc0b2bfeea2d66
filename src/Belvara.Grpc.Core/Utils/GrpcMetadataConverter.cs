/*
 * Converts gRPC Metadata into a list of key-value entries in their original order, returning an
 * empty list for null metadata.
 */
using Grpc.Core;
using Belvara.Grpc.Data.Models;

namespace Belvara.Grpc.Core.Utils;

internal static class GrpcMetadataConverter
{
    internal static List<GrpcKeyValueEntry> ConvertMetadata(Metadata? metadata) =>
        metadata?.Select(ConvertMetadata).ToList() ?? [];

    /// <summary>
    /// The string Value of a binary entry cannot be read, so its ValueBytes are stored as Base64
    /// text instead; text entries copy Value directly.
    /// </summary>
    private static GrpcKeyValueEntry ConvertMetadata(Metadata.Entry entry) =>
        new()
        {
            Key = entry.Key,
            Value = entry.IsBinary
                ? Convert.ToBase64String(entry.ValueBytes)
                : entry.Value,
        };
}
