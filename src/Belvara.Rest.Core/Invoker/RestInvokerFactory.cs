/*
 * Prepares an operation and builds its RestInvoker. Templates in headers, query and path params,
 * endpoint and path are rendered in place on the operation's details, and {name} placeholders are
 * then replaced with path param values. A valid auth state is then fetched and the HttpClient is
 * built from it. Because rendering overwrites the details, calling NewInvoker twice on one
 * operation renders text that was already rendered.
 */
using Belvara.Common.Utils;
using Belvara.Core.Api.Auth;
using Belvara.Core.Api.Invoker;
using Belvara.Core.Api.Templating;
using Belvara.Data.Api.Models;
using Belvara.Rest.Core.Scripting;
using Belvara.Rest.Core.Tracing;
using Belvara.Rest.Data.Models;
using System.Net.Http;

namespace Belvara.Rest.Core.Invoker;

/// <summary>
/// This is the factory of the <see cref="RestInvoker"/>, which also handles all the aspects of
/// setting up the HttpClient.
/// </summary>
public class RestInvokerFactory : IOperationInvokerFactory<RestOperationDetail, RestInvoker, RestRequest, RestInvokerTracer>
{
    /// <summary>
    /// Built once and shared by every factory instance. It is called with the service provider plus
    /// options, client and tracer.
    /// </summary>
    private static readonly ActivatorUtils.ObjectFactory<RestInvoker, RestInvokerOptions, HttpClient, RestInvokerTracer> InvokerFactory =
        ActivatorUtils.CreateFactory<RestInvoker, RestInvokerOptions, HttpClient, RestInvokerTracer>();

    private const char PathParamPrefix = '{';
    private const char PathParamSuffix = '}';

    private readonly ITemplateService _templateService;
    private readonly RestHttpClientBuilder _httpClientBuilder;
    private readonly IAuthProvider _authProvider;
    private readonly IServiceProvider _serviceProvider;

    public RestInvokerFactory(IServiceProvider serviceProvider, ITemplateService templateService, RestHttpClientBuilder httpClientBuilder, IAuthProvider authProvider)
    {
        _serviceProvider = serviceProvider;
        _templateService = templateService;
        _httpClientBuilder = httpClientBuilder;
        _authProvider = authProvider;
    }

    public string Name => "rest";

    public async Task<RestInvoker> NewInvoker(IOperationWithDetail<RestOperationDetail, RestRequest> operation, RestInvokerTracer tracer, CancellationToken cancellationToken)
    {
        // Rendering comes first because options hold the operation, and the request converter
        // later reads its rendered details.
        await RenderTemplatedFields(operation);

        var options = new RestInvokerOptions(operation, await _authProvider.GetValidAuthState(operation.AuthId, cancellationToken), cancellationToken);
        var httpClient =
            await _httpClientBuilder.CreateHttpClient(operation.Details, options.AuthState, operation.ClientCertificateId);

        return InvokerFactory(_serviceProvider, options, httpClient, tracer);
    }

    private async Task RenderTemplatedFields(IOperationWithDetail<RestOperationDetail, RestRequest> operation)
    {
        using var templateContext = _templateService.NewContext();

        await RenderParameters(templateContext, operation.Details.Headers);
        await RenderParameters(templateContext, operation.Details.QueryParams);
        // Parameters are rendered before endpoint and path, so placeholder replacement uses
        // rendered path param values.
        await RenderParameters(templateContext, operation.Details.PathParams);

        await RenderEndpoint(templateContext, operation.Details);
        await RenderPath(templateContext, operation.Details);
    }

    private async Task RenderEndpoint(ITemplateContext templateContext, RestOperationDetail operationDetails)
    {
        // A null endpoint is rendered as an empty string and stored back, so afterwards it is
        // never null.
        var endpoint = operationDetails.Endpoint ?? string.Empty;
        endpoint = await templateContext.Render(endpoint);
        endpoint = ReplaceWithPathParams(endpoint, operationDetails.PathParams);
        operationDetails.Endpoint = endpoint;
    }

    private async Task RenderPath(ITemplateContext templateContext, RestOperationDetail operationDetails)
    {
        var path = operationDetails.Path;
        path = await templateContext.Render(path);
        path = ReplaceWithPathParams(path, operationDetails.PathParams);
        operationDetails.Path = path;
    }

    private async Task RenderParameters(ITemplateContext templateContext, List<RestKeyValueEntry>? parameters)
    {
        if (parameters == null)
        {
            return;
        }

        foreach (var entry in parameters)
        {
            (entry.Key, entry.Value, entry.Ignored) =
                (await templateContext.Render(entry.Key), await templateContext.Render(entry.Value), entry.Ignored);
        }
    }

    private string ReplaceWithPathParams(string value, List<RestKeyValueEntry>? pathParams)
    {
        if (pathParams == null)
        {
            return value;
        }

        foreach (var (name, data, ignored) in pathParams)
        {
            if (ignored)
            {
                continue;
            }

            // For example, path "/users/{id}" with the entry ("id", "42", not ignored) becomes
            // "/users/42". Matching is ordinal and case-sensitive, and placeholders without a
            // matching entry, or whose entry is ignored, stay as written.
            value = value.Replace($"{PathParamPrefix}{name}{PathParamSuffix}", data, StringComparison.Ordinal);
        }

        return value;
    }
}
