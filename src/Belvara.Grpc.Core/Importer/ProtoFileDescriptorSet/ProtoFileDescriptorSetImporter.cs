using Google.Protobuf.Reflection;
using Belvara.Common.Cryptography;
using Belvara.Core.Api.Cache;
using Belvara.Core.Api.Projects;
using Belvara.Data.Api.Extensions;
using Belvara.Grpc.Core.Exceptions;
using Belvara.Grpc.Data;
using Belvara.Grpc.Data.Models.Importer;

namespace Belvara.Grpc.Core.Importer.ProtoFileDescriptorSet;

/// <summary>
/// Reads descriptor set files (protoc's --descriptor_set_out) and merges them into one set.
/// Paths are relative to the project or absolute.
/// </summary>
public class ProtoFileDescriptorSetImporter(
    ProtoRegistryAccessor protoRegistryAccessor,
    ICacheService cacheService,
    IProjectAccessor projectAccessor)
    : BaseGrpcImporter<ProtoFileDescriptorSetImporterOptions>(protoRegistryAccessor, cacheService)
{
    public override string Name => GrpcConstants.GrpcProtoFileDescriptorSetImporterName;

    /// <summary>
    /// Local files are read again on each import, so nothing is cached.
    /// </summary>
    public override string? CacheType => null;

    protected override string ComputeCacheKey(Guid importStreamId, ProtoFileDescriptorSetImporterOptions options)
    {
        using var hashBuilder = new HashBuilder();
        hashBuilder.Append(importStreamId);
        hashBuilder.Append(string.Join('\n', options.Files));
        return hashBuilder.BuildAndReset();
    }

    protected override async Task<FileDescriptorSet> ImportFileDescriptors(ProtoFileDescriptorSetImporterOptions options)
    {
        var descriptorSet = new FileDescriptorSet();
        foreach (var file in options.Files)
        {
            var path = projectAccessor.ActiveProject.ToAbsPath(file);
            try
            {
                descriptorSet.File.AddRange(FileDescriptorSet.Parser.ParseFrom(await File.ReadAllBytesAsync(path)).File);
            }
            catch (Exception ex)
            {
                throw new ProtoFileDescriptorSetImportException(path, ex);
            }
        }

        return descriptorSet;
    }
}
