/*
 * Registers the REST data services: hooks for the two OpenAPI import stream option types, one
 * shared ImportStreamEvents, the REST operation and history hooks, and one scoped
 * IRequestContentStorage per request content type.
 */
using Belvara.Data.Api;
using Belvara.Rest.Data.Events;
using Belvara.Rest.Data.Models.Importer;
using Belvara.Rest.Data.RequestContentStorage;
using Belvara.Rest.Data.StorageHooks;
using Microsoft.Extensions.DependencyInjection;

namespace Belvara.Rest.Data;

public static class RestDataServices
{
    public static IServiceCollection AddBelvaraRestData(this IServiceCollection services)
    {
        // RestOperationStorageHook receives the content storages as an enumerable and keys them by
        // RequestContentType. Two storages with the same type would make that dictionary build
        // throw.
        return services
            .AddImportStreamStorageHook<OpenApiFileImportStreamStorageHook, OpenApiFileImporterOptions>()
            .AddImportStreamStorageHook<OpenApiUrlImportStreamStorageHook, OpenApiUrlImporterOptions>()
            .AddSingleton<ImportStreamEvents>()
            .AddOperationStorageHook<RestOperationStorageHook, Models.RestOperationDetail, Models.RestRequest>()
            .AddScoped<IRequestContentStorage, JsonRequestContentStorage>()
            .AddScoped<IRequestContentStorage, XmlRequestContentStorage>()
            .AddScoped<IRequestContentStorage, YamlRequestContentStorage>()
            .AddScoped<IRequestContentStorage, RawRequestContentStorage>()
            .AddScoped<IRequestContentStorage, FileRequestContentStorage>()
            .AddScoped<IRequestContentStorage, UrlEncodedRequestContentStorage>()
            .AddScoped<IRequestContentStorage, MultipartRequestContentStorage>()
            .AddHistoryStorageHook<RestHistoryStorageHook>();
    }
}
