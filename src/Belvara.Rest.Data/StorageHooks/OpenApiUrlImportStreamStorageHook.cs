/*
 * Import stream hook for the OpenAPI URL importer that uses only the base behaviour plus its
 * importer name.
 */
using Belvara.Rest.Data.Events;
using Belvara.Rest.Data.Models.Importer;

namespace Belvara.Rest.Data.StorageHooks;

public class OpenApiUrlImportStreamStorageHook(ImportStreamEvents importStreamEvents)
    : BaseImportStreamStorageHook<OpenApiUrlImporterOptions>(importStreamEvents)
{
    public override string ImporterName { get; } = "OpenApiUrlImporter";
}
