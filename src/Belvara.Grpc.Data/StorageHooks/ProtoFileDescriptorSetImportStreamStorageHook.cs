/*
 * Import hook for descriptor sets that swaps the path separators of the Files list at each storage
 * step. Paths are converted to OS-specific separators after load and after save, and normalized
 * just before save. The same options object stays in use after saving, so the conversion after
 * save puts it back in OS form.
 */
using Belvara.Common.Utils;
using Belvara.Data.Api.Models;
using Belvara.Grpc.Data.Events;
using Belvara.Grpc.Data.Models.Importer;

namespace Belvara.Grpc.Data.StorageHooks;

public class ProtoFileDescriptorSetImportStreamStorageHook : BaseImportStreamStorageHook<ProtoFileDescriptorSetImporterOptions>
{
    public ProtoFileDescriptorSetImportStreamStorageHook(ImportStreamEvents importStreamEvents) : base(importStreamEvents)
    {
    }

    public override string ImporterName => GrpcConstants.GrpcProtoFileDescriptorSetImporterName;

    /// <summary>
    /// After load, the paths are converted to OS-specific separators for use on this machine.
    /// </summary>
    public override Task ImportStreamLoaded(IImportStream<ProtoFileDescriptorSetImporterOptions> importStream)
    {
        importStream.Options.Files = PathUtils.ConvertToOsSpecificPathSeparators(importStream.Options.Files).ToList();

        return Task.CompletedTask;
    }

    /// <summary>
    /// Paths are normalized so the stored form doesn't depend on the OS that saved it.
    /// </summary>
    public override Task PrepareImportStreamForSave(IImportStream<ProtoFileDescriptorSetImporterOptions> importStream)
    {
        importStream.Options.Files = PathUtils.NormalizePathSeparators(importStream.Options.Files).ToList();

        return Task.CompletedTask;
    }

    /// <summary>
    /// This undoes the pre-save normalization on the in-memory options that are still in use.
    /// </summary>
    public override Task ImportStreamSaved(IImportStream<ProtoFileDescriptorSetImporterOptions> importStream)
    {
        importStream.Options.Files = PathUtils.ConvertToOsSpecificPathSeparators(importStream.Options.Files).ToList();

        return Task.CompletedTask;
    }
}
