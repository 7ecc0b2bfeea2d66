/*
 * Server reflection import hook that supplies only its importer name. It keeps the base no-op load
 * and save steps and the deletion event.
 */
using Belvara.Grpc.Data.Events;
using Belvara.Grpc.Data.Models.Importer;

namespace Belvara.Grpc.Data.StorageHooks;

public class ServerReflectionImportStreamStorageHook : BaseImportStreamStorageHook<GrpcServerReflectionImporterOptions>
{
    public ServerReflectionImportStreamStorageHook(ImportStreamEvents importStreamEvents) : base(importStreamEvents)
    {
    }

    public override string ImporterName => GrpcConstants.GrpcServerReflectionImporterName;
}
