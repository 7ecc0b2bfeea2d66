/*
 * Registers the gRPC data layer with dependency injection. It adds one operation storage hook for
 * gRPC operations and request bodies, and three import-stream storage hooks, one per importer
 * options type. It also adds a single shared ImportStreamEvents. Every import hook receives that
 * same instance, so a subscriber hears deletions from all three importers.
 */
using Belvara.Data.Api;
using Belvara.Grpc.Data.Events;
using Belvara.Grpc.Data.Models;
using Belvara.Grpc.Data.Models.Importer;
using Belvara.Grpc.Data.StorageHooks;
using Microsoft.Extensions.DependencyInjection;

namespace Belvara.Grpc.Data;

public static class GrpcDataServices
{
    public static IServiceCollection AddBelvaraGrpcData(this IServiceCollection services)
    {
        // Each call returns the collection, so the registrations chain into one expression.
        return services
            .AddOperationStorageHook<
                GrpcOperationStorageHook, GrpcOperationDetail, GrpcRequest>()
            .AddImportStreamStorageHook<
                ProtoFileImportStreamStorageHook, ProtoFileImporterOptions>()
            .AddImportStreamStorageHook<
                ProtoFileDescriptorSetImportStreamStorageHook, ProtoFileDescriptorSetImporterOptions>()
            .AddImportStreamStorageHook<
                ServerReflectionImportStreamStorageHook, GrpcServerReflectionImporterOptions>()
            .AddSingleton<ImportStreamEvents>();
    }
}
