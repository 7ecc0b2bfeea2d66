/*
 * Wires the REST feature into dependency injection: the REST data layer, importers, invoker and
 * tracer factories, request conversion, response processing and formatting, scripting and text
 * import, all through one chained extension method.
 */
using Belvara.Common.Extensions;
using Belvara.Core.Api;
using Belvara.Data.Api;
using Belvara.Rest.Core.Importer;
using Belvara.Rest.Core.Invoker;
using Belvara.Rest.Core.Invoker.ResponseProcessors;
using Belvara.Rest.Core.Operations;
using Belvara.Rest.Core.Operations.ResponseFormatters;
using Belvara.Rest.Core.Operations.ResponseLoader;
using Belvara.Rest.Core.RequestContentConverter;
using Belvara.Rest.Core.DirectorySettings;
using Belvara.Rest.Core.Scripting;
using Belvara.Rest.Core.Tracing;
using Belvara.Rest.Core.TextImporter;
using Belvara.Rest.Core.Utils;
using Belvara.Rest.Core.Validation;
using Microsoft.Extensions.DependencyInjection;
using Belvara.Rest.Data;
using Belvara.Rest.Data.Models;
using Belvara.Rest.Data.Models.Importer;

namespace Belvara.Rest.Core;

public static class RestCoreServices
{
    /// <summary>
    /// Returns the same collection it was given, so a caller can keep chaining registrations after
    /// it.
    /// </summary>
    public static IServiceCollection AddBelvaraRestCore(this IServiceCollection services)
    {
        // Several interfaces get more than one implementation here: IRestOperationLoadedHook (the
        // request watcher and the computed-details loader), IResponseFormatter,
        // IFormattedResponseLoader and eight IRequestContentConverter types. With Microsoft
        // dependency injection, resolving IEnumerable of such an interface yields every
        // implementation in registration order, while resolving a single instance yields the last
        // one registered, such as MultipartRequestContentConverter. RestOperationRequestsWatcher
        // is registered twice, once as a project files watcher and once as a loaded hook. Scoped
        // services get one instance per scope; singletons such as RestRegistryAccessor and
        // RestJsonSchemaGenerator are shared.
        return services
            .AddBelvaraRestData()

            .AddAppStartedHook<RestAppStartedHook>()
            .AddProjectFilesWatcher<RestOperationRequestsWatcher>()
            .AddForwardRefScoped<IRestOperationLoadedHook, RestOperationRequestsWatcher>()

            .AddImporter<OpenApiFileImporter, OpenApiFileImporterOptions, RestOperationDetail, RestRequest>()
            .AddImporter<OpenApiUrlImporter, OpenApiUrlImporterOptions, RestOperationDetail, RestRequest>()
            .AddSingleton<RestRegistryAccessor>()

            .AddInvokerFactory<RestInvokerFactory, RestOperationDetail, RestInvoker, RestRequest, RestInvokerTracer, RestInvokerState>()
            .AddInvokerTracerFactory<RestInvokerTracerFactory, RestInvokerTracer, RestOperationDetail, RestRequest>()

            .AddDirectorySettingsProvider<RestDirectorySettingsProvider, RestDirectorySettings, RestOperationDetail, RestRequest>()

            .AddScoped<RestRequestConverter>()
            .AddScoped<RestResponseProcessor>()

            .AddScoped<RestResponseLoader>()

            .AddScoped<RestHttpClientBuilder>()

            .AddOperationTemplateProvider<RestOperationTemplateProvider, RestOperationDetail, RestRequest>()
            .AddSingleton<RestExampleContentProvider>()
            .AddForwardRefScoped<IRestOperationLoadedHook, RestComputedDetailsLoader>()

            .AddSingleton<RestJsonSchemaGenerator>()

            .AddScoped<ResponseFormatter>()
            .AddScoped<IResponseFormatter, JsonResponseFormatter>()
            .AddScoped<IResponseFormatter, XmlResponseFormatter>()

            .AddScoped<IFormattedResponseLoader, JsonFormattedResponseLoader>()
            .AddScoped<IFormattedResponseLoader, XmlFormattedResponseLoader>()

            .AddScoped<IRequestContentConverter, EmptyRequestContentConverter>()
            .AddScoped<IRequestContentConverter, JsonRequestContentConverter>()
            .AddScoped<IRequestContentConverter, XmlRequestContentConverter>()
            .AddScoped<IRequestContentConverter, YamlRequestContentConverter>()
            .AddScoped<IRequestContentConverter, RawRequestContentConverter>()
            .AddScoped<IRequestContentConverter, UrlEncodedRequestContentConverter>()
            .AddScoped<IRequestContentConverter, FileRequestContentConverter>()
            .AddScoped<IRequestContentConverter, MultipartRequestContentConverter>()

            .AddScriptApiProvider<RestScriptApiProvider, RestOperationDetail, RestRequest>()

            .AddTextImporter<CurlRestTextImporter, RestOperationDetail, RestRequest>();
    }
}
