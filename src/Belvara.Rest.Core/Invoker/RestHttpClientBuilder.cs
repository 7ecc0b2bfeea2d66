/*
 * Builds an HttpClient whose handler chain is put together in layers. The base HttpClientHandler
 * gets default proxy credentials, optional system credentials and the redirect setting. It is then
 * wrapped in a certificate cleanup handler when a client certificate is used, then in a tracing
 * handler. For system credentials, a fixed HTTP/1.1 version handler and a GSSAPI rethrow handler
 * are added outermost. Every setting on the base handler must happen before the first wrapper,
 * because later steps only see it as an HttpMessageHandler.
 */
using Belvara.Core.Api.Auth;
using Belvara.Core.Api.Certificates;
using Belvara.Common.Http;
using Belvara.Rest.Data.Models;
using System.Net;
using System.Net.Http;

namespace Belvara.Rest.Core.Invoker;

public class RestHttpClientBuilder
{
    private readonly ICertificateProvider _certificateProvider;

    public RestHttpClientBuilder(ICertificateProvider certificateProvider)
    {
        _certificateProvider = certificateProvider;
    }

    public async Task<HttpClient> CreateHttpClient(IRestHttpClientOptions options, IOperationAuthState? authState, Guid? clientCertificateId, bool infiniteTimeout = true)
    {
        var handler = await CreateMessageHandler(options, authState, clientCertificateId);
        // Passing true gives the client ownership of the whole handler chain, so disposing the
        // client disposes every wrapper and the base handler.
        var httpClient = new HttpClient(handler, true);
        if (infiniteTimeout)
        {
            // The timeout is infinite by default, so only cancellation ends a slow call; callers
            // pass false to keep HttpClient's default timeout.
            httpClient.Timeout = Timeout.InfiniteTimeSpan;
        }

        return httpClient;
    }

    private async Task<HttpMessageHandler> CreateMessageHandler(IRestHttpClientOptions options, IOperationAuthState? authState, Guid? clientCertificateId)
    {
        var handler = new HttpClientHandler
        {
            DefaultProxyCredentials = CredentialCache.DefaultCredentials,
        };
        // AddAuthHandling changes the handler in place and returns the same instance.
        handler = AddAuthHandling(handler, authState);
        if (options.DisableAutoRedirect)
        {
            handler.AllowAutoRedirect = false;
        }

        HttpMessageHandler httpMessageHandler = await AddCertificateHandling(handler, options, clientCertificateId);
        httpMessageHandler = AddTracingHandling(httpMessageHandler);
        // Wrappers added later sit further out, so the auth wrappers see each request before
        // tracing and certificate handling do.
        return AddInnerAuthHandling(httpMessageHandler, authState);
    }

    private HttpMessageHandler AddInnerAuthHandling(HttpMessageHandler handler, IOperationAuthState? authState)
    {
        if (authState == null || authState.AuthType != AuthType.SystemCredentials)
        {
            return handler;
        }

        return new Common.Http.GssApiRethrowHttpHandler(
            new Common.Http.FixedHttpVersionMessageHandler(HttpVersion.Version11, HttpVersionPolicy.RequestVersionOrLower, handler));
    }

    private HttpClientHandler AddAuthHandling(HttpClientHandler handler, IOperationAuthState? authState)
    {
        // The property pattern yields false for a null auth state, so only SystemCredentials turns
        // on default credentials.
        handler.UseDefaultCredentials = authState is { AuthType: AuthType.SystemCredentials, };
        return handler;
    }

    private HttpMessageHandler AddTracingHandling(HttpMessageHandler httpMessageHandler)
    {
        return new TracingHttpMessageHandler(httpMessageHandler);
    }

    private async Task<HttpMessageHandler> AddCertificateHandling(HttpClientHandler handler, IRestHttpClientOptions options, Guid? clientCertificateId)
    {
        if (options.DisableServerCertificateValidation)
        {
            handler.ServerCertificateCustomValidationCallback = HttpClientHandler.DangerousAcceptAnyServerCertificateValidator;
        }

        // Without a certificate id, the base handler is returned unwrapped and no certificate is
        // fetched.
        if (!clientCertificateId.HasValue)
        {
            return handler;
        }

        var clientCertificate = await _certificateProvider.GetCertificateContent(clientCertificateId.Value);
        handler.ClientCertificates.Add(clientCertificate);

        // The cleanup wrapper receives the same certificate instance that was added to the
        // handler.
        return new CertificateCleanupHttpMessageHandler(handler, clientCertificate);
    }
}
