/*
 * Registers the gRPC feature's services on a dependency-injection collection in one fluent chain,
 * starting with the gRPC data layer. Each generic helper ties a gRPC implementation to the shared
 * GrpcOperationDetail and GrpcRequest model types. That lets the host's generic importers,
 * invokers, tracers, directory settings, templates, script APIs and text importers resolve the
 * gRPC version. The chain returns the same collection, so callers can keep chaining after it.
 */
using Belvara.Common.Extensions;
using Belvara.Core.Api;
using Belvara.Data.Api;
using Belvara.Grpc.Core.Importer.ProtoFile;
using Belvara.Grpc.Core.Importer.ProtoFileDescriptorSet;
using Belvara.Grpc.Core.Importer.ServerReflection;

        using Belvara.Grpc.Core.Operations;
using Belvara.Grpc.Core.TextImporter.GrpCurl;
using Belvara.Grpc.Core.DirectorySettings;
using Belvara.Grpc.Core.Tracing;
using Belvara.Grpc.Core.Validation;
using Belvara.Grpc.Data;
using Belvara.Grpc.Data.Models;
using Belvara.Grpc.Data.Models.Importer;
using Microsoft.Extensions.DependencyInjection;
using Belvara.Grpc.Core.Scripting;
using Belvara.Grpc.Core.Utils;
using Belvara.Grpc.Core.Invoker;
using Belvara.Grpc.Core.TextImporter;
using Belvara.Grpc.Core.Importer;

namespace Belvara.Grpc.Core;

public static class GrpcCoreServices
{
    public static IServiceCollection AddBelvaraGrpcCore(
        this IServiceCollection services)
    {
        return services
            .AddBelvaraGrpcData()

            .AddProjectFilesWatcher<GrpcOperationRequestsWatcher>()
            .AddForwardRefScoped<IGrpcOperationLoadedHook, GrpcOperationRequestsWatcher>()

            .AddImporter<ProtoFileImporter, ProtoFileImporterOptions,
                GrpcOperationDetail, GrpcRequest>()
            .AddImporter<ProtoFileDescriptorSetImporter, ProtoFileDescriptorSetImporterOptions,
                GrpcOperationDetail, GrpcRequest>()
            .AddImporter<GrpcServerReflectionImporter, GrpcServerReflectionImporterOptions,
                GrpcOperationDetail, GrpcRequest>()

            .AddInvokerFactory<GrpcInvokerFactory, GrpcOperationDetail, AbstractGrpcInvoker,
                GrpcRequest, GrpcInvokerTracer, GrpcInvokerState>()
            .AddInvokerTracerFactory<GrpcInvokerTracerFactory, GrpcInvokerTracer, GrpcOperationDetail, GrpcRequest>()

            .AddDirectorySettingsProvider<GrpcDirectorySettingsProvider, GrpcDirectorySettings,
                GrpcOperationDetail, GrpcRequest>()

            .AddScoped<GrpcRequestConverter>()
            .AddSingleton<ProtoRegistryAccessor>()
            .AddScoped<ProtoJsonFormatterFactory>()
            .AddScoped<ProtoJsonParser>()
            .AddScoped<GrpcChannelBuilder>()
            .AddScoped<CallOptionsBuilder>()
            .AddSingleton<ProtoExampleMessageProvider>()

            .AddAppStartedHook<GrpcAppStartedHook>()

            .AddOperationTemplateProvider<GrpcOperationTemplateProvider, GrpcOperationDetail, GrpcRequest>()
            .AddForwardRefScoped<IGrpcOperationLoadedHook, GrpcComputedDetailsLoader>()
            .AddScoped<GrpcOperationChangeMethodHandler>()
            .AddScoped<ProtoJsonSchemaGenerator>()

            .AddScriptApiProvider<GrpcScriptApiProvider, GrpcOperationDetail, GrpcRequest>()

            .AddTextImporter<CurlGrpcWebTextImporter, GrpcOperationDetail, GrpcRequest>()
            .AddTextImporter<GrpCurlTextImporter, GrpcOperationDetail, GrpcRequest>()

            .AddScoped<GrpcOperationResponseSaver>();
    }
}
