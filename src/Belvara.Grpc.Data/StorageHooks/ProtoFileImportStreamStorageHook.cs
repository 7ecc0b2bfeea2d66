/*
 * Import hook for proto files that swaps the path separators of both Files and ImportPaths at each
 * storage step. After load, both lists get OS-specific separators. Just before save they are
 * normalized, so the stored form doesn't depend on the OS. After save they are converted back,
 * because the same in-memory options stay in use. Any new path list in the options needs the same
 * three steps, or its stored and in-memory forms will differ.
 */
using Belvara.Common.Utils;
using Belvara.Data.Api.Models;
using Belvara.Grpc.Data.Events;
using Belvara.Grpc.Data.Models.Importer;

namespace Belvara.Grpc.Data.StorageHooks;

public class ProtoFileImportStreamStorageHook : BaseImportStreamStorageHook<ProtoFileImporterOptions>
{
    public ProtoFileImportStreamStorageHook(ImportStreamEvents importStreamEvents) : base(importStreamEvents)
    {
    }

    public override string ImporterName => GrpcConstants.GrpcProtoFileImporterName;

    /// <summary>
    /// Both lists are converted separately; each becomes a new List.
    /// </summary>
    public override Task ImportStreamLoaded(IImportStream<ProtoFileImporterOptions> importStream)
    {
        importStream.Options.Files = PathUtils.ConvertToOsSpecificPathSeparators(importStream.Options.Files).ToList();
        importStream.Options.ImportPaths = PathUtils.ConvertToOsSpecificPathSeparators(importStream.Options.ImportPaths).ToList();

        return Task.CompletedTask;
    }

    /// <summary>
    /// The two lists are normalized in the same order as on load.
    /// </summary>
    public override Task PrepareImportStreamForSave(IImportStream<ProtoFileImporterOptions> importStream)
    {
        importStream.Options.Files = PathUtils.NormalizePathSeparators(importStream.Options.Files).ToList();
        importStream.Options.ImportPaths = PathUtils.NormalizePathSeparators(importStream.Options.ImportPaths).ToList();

        return Task.CompletedTask;
    }

    /// <summary>
    /// Converting back keeps the in-memory lists in OS form after a save.
    /// </summary>
    public override Task ImportStreamSaved(IImportStream<ProtoFileImporterOptions> importStream)
    {
        importStream.Options.Files = PathUtils.ConvertToOsSpecificPathSeparators(importStream.Options.Files).ToList();
        importStream.Options.ImportPaths = PathUtils.ConvertToOsSpecificPathSeparators(importStream.Options.ImportPaths).ToList();

        return Task.CompletedTask;
    }
}
