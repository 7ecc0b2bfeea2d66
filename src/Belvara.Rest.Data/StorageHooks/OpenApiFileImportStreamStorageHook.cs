/*
 * Keeps the OpenAPI file importer's path in OS-specific form while in memory and in normalized
 * form when stored.
 */
using Belvara.Common.Utils;
using Belvara.Data.Api.Models;
using Belvara.Rest.Data.Models.Importer;
using Belvara.Rest.Data.Events;

namespace Belvara.Rest.Data.StorageHooks;

public class OpenApiFileImportStreamStorageHook(ImportStreamEvents importStreamEvents)
    : BaseImportStreamStorageHook<OpenApiFileImporterOptions>(importStreamEvents)
{
    public override string ImporterName { get; } = "OpenApiFileImporter";

    public override Task ImportStreamLoaded(IImportStream<OpenApiFileImporterOptions> importStream)
    {
        // Applied after loading, so code that reads the options sees OS-specific separators.
        importStream.Options.Path = PathUtils.ConvertToOsSpecificPathSeparators(importStream.Options.Path);
        return Task.CompletedTask;
    }

    public override Task PrepareImportStreamForSave(IImportStream<OpenApiFileImporterOptions> importStream)
    {
        // Normalized just before the write. ImportStreamSaved converts the path back afterwards,
        // so the options held after saving use OS-specific separators again.
        importStream.Options.Path = PathUtils.NormalizePathSeparators(importStream.Options.Path);
        return Task.CompletedTask;
    }

    public override Task ImportStreamSaved(IImportStream<OpenApiFileImporterOptions> importStream)
    {
        importStream.Options.Path = PathUtils.ConvertToOsSpecificPathSeparators(importStream.Options.Path);
        return Task.CompletedTask;
    }
}
