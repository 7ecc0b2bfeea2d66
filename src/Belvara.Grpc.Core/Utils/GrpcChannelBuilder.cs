/*
 * Builds a GrpcChannel for a configured endpoint. It first checks the endpoint URI, then wraps an
 * HttpClientHandler in a chain of message handlers chosen from the channel options, the
 * operation's auth type and an optional client certificate id. NewChannel is the entry point: it
 * validates the endpoint, builds the HttpClient through CreateHttpClient and CreateMessageHandler,
 * and passes the client to the channel, which then owns it. Each Add* helper either returns its
 * input unchanged or wraps it, so the order of those calls sets the order in which requests pass
 * through the handlers. The certificate provider given to the constructor supplies client
 * certificate content by id.
 */
using System.Net;
using System.Net.Http;
using Grpc.Core;
using Grpc.Net.Client;
using Grpc.Net.Client.Web;
using Belvara.Common.Http;
using Belvara.Core.Api.Auth;
using Belvara.Core.Api.Certificates;
using Belvara.Grpc.Core.Exceptions;
using Belvara.Grpc.Core.Extensions;
using Belvara.Grpc.Core.HttpMessageHandlers;
using Belvara.Grpc.Data.Models;

namespace Belvara.Grpc.Core.Utils;

public class GrpcChannelBuilder(ICertificateProvider certificateProvider)
{
    private const string DefaultUriPath = "/";

    private static readonly HashSet<string> _allowedSchemes = new(["http", "https"], StringComparer.OrdinalIgnoreCase);

    // clientCert should be null for plaintext connections
    internal async Task<GrpcChannel> NewChannel(
        IGrpcChannelOptions options,
        IOperationAuthState? authState,
        Guid? clientCertId,
        bool infiniteTimeout = true)
    {
        // Null, empty or whitespace endpoints are rejected before parsing, so they surface as
        // InvalidEndpointException rather than as a Uri error.
        if (string.IsNullOrWhiteSpace(options.Endpoint))
        {
            throw new InvalidEndpointException(options.Endpoint);
        }

        try
        {
            // A relative or malformed string throws UriFormatException here, which the catch below
            // turns into InvalidEndpointException; any other exception, including those thrown
            // later in this block, propagates unchanged.
            var endpointUri = new Uri(options.Endpoint);

            if (
                string.IsNullOrEmpty(endpointUri.Scheme) ||
                string.IsNullOrEmpty(endpointUri.Host) ||
                !_allowedSchemes.Contains(endpointUri.Scheme))
            {
                throw new InvalidEndpointException(options.Endpoint);
            }

            // A limit of 0 becomes null, which Grpc.Net.Client treats as no receive limit at all
            // instead of its default limit.
            var maxMessageSize = options.MaxReceiveMessageSize is 0 ? null : options.MaxReceiveMessageSize;

            var httpClient = await CreateHttpClient(endpointUri, options, authState, clientCertId, infiniteTimeout);

            // For https endpoints Credentials stays null, so the channel takes TLS from the
            // scheme; http endpoints need ChannelCredentials.Insecure set explicitly.
            // DisposeHttpClient hands the client, and through it the whole handler chain, to the
            // channel.
            return GrpcChannel.ForAddress(endpointUri, new GrpcChannelOptions
            {
                Credentials = IsSecureEndpoint(endpointUri) ? null : ChannelCredentials.Insecure,
                HttpClient = httpClient,
                DisposeHttpClient = true,
                MaxReceiveMessageSize = maxMessageSize,
            });
        }
        catch (UriFormatException)
        {
            throw new InvalidEndpointException(options.Endpoint);
        }
    }

    private async Task<HttpClient> CreateHttpClient(
        Uri endpointUri, IGrpcChannelOptions grpcChannelOptions, IOperationAuthState? authState, Guid? clientCertId,
        bool infiniteTimeout)
    {
        // The true argument makes the client dispose the handler chain when the client itself is
        // disposed.
        var httpClient = new HttpClient(await CreateMessageHandler(endpointUri, grpcChannelOptions, authState, clientCertId), true);

        // By default, use infinite timeout, so a C# client using deadlines can decide what to use, which is the most common case.
        // Providing 0 value in grpc-timeout, incurs a server timeout.
        if (infiniteTimeout)
        {
            httpClient.Timeout = Timeout.InfiniteTimeSpan;
        }

        return httpClient;
    }

    private async Task<HttpMessageHandler> CreateMessageHandler(
        Uri endpointUri, IGrpcChannelOptions grpcChannelOptions, IOperationAuthState? authState, Guid? clientCertId)
    {
        // This is the innermost handler, the one that sends requests; proxy authentication uses
        // the process's default credentials.
        var handler = new HttpClientHandler { DefaultProxyCredentials = CredentialCache.DefaultCredentials };

        // The chain is built from the inside out, so a request passes through it in reverse: the
        // system-credentials wrapper if present, then path prefix, gRPC-Web, tracing, user agent,
        // certificate cleanup, and finally the HttpClientHandler. The two auth steps must stay at
        // both ends, because one configures the base handler and the other wraps the outermost
        // layer.
        handler = AddAuthHandling(handler, grpcChannelOptions, authState);
        HttpMessageHandler outputHandler = await AddCertificateHandling(handler, endpointUri, grpcChannelOptions, clientCertId);
        outputHandler = AddUserAgentHandling(outputHandler);
        outputHandler = AddTracingHandling(outputHandler);
        outputHandler = AddGrpcModeHandling(outputHandler, grpcChannelOptions);
        outputHandler = AddPathPrefixHandling(outputHandler, endpointUri);

        return AddInnerAuthHandling(outputHandler, authState);
    }

    private HttpMessageHandler AddPathPrefixHandling(HttpMessageHandler handler, Uri endpoint) =>
        DefaultUriPath.Equals(endpoint.AbsolutePath, StringComparison.Ordinal)
            ? handler
            : new PathPrefixHttpMessageHandler(handler, endpoint.AbsolutePath);

    private HttpMessageHandler AddUserAgentHandling(HttpMessageHandler handler) =>
        new RemoveDefaultUserAgentHttpMessageHandler(handler);

    private HttpMessageHandler AddTracingHandling(HttpMessageHandler handler) =>
        new TracingHttpMessageHandler(handler);

    /// <summary>
    /// Plain gRPC mode skips the wrapper; any other mode is mapped to a GrpcWebMode and sent over
    /// HTTP/1.1.
    /// </summary>
    private HttpMessageHandler AddGrpcModeHandling(HttpMessageHandler handler, IGrpcChannelOptions options) =>
        options.Mode is GrpcMode.Grpc
            ? handler
            : new GrpcWebHandler(options.Mode.ToGrpcWebMode(), handler) { HttpVersion = HttpVersion.Version11 };

    private HttpClientHandler AddAuthHandling(HttpClientHandler handler, IGrpcChannelOptions channelOptions, IOperationAuthState? authState)
    {
        // Only SystemCredentials changes the base handler; a null auth state or any other auth
        // type leaves it as it is.
        if (authState?.AuthType is not AuthType.SystemCredentials)
        {
            return handler;
        }

        // System credentials are accepted only with a non-Grpc mode, which AddGrpcModeHandling
        // sends over HTTP/1.1.
        if (channelOptions.Mode is GrpcMode.Grpc)
        {
            throw new SystemCredentialsNotSupportedException();
        }

        handler.UseDefaultCredentials = true;
        return handler;
    }

    /// <summary>
    /// For system credentials, the outermost layer pins requests to HTTP/1.1, allowing lower
    /// versions, and is wrapped in GssApiRethrowHttpHandler. This condition must match the one in
    /// AddAuthHandling.
    /// </summary>
    private HttpMessageHandler AddInnerAuthHandling(HttpMessageHandler handler, IOperationAuthState? authState) =>
        authState?.AuthType is not AuthType.SystemCredentials
            ? handler
            : new GssApiRethrowHttpHandler(new FixedHttpVersionMessageHandler(HttpVersion.Version11, HttpVersionPolicy.RequestVersionOrLower, handler));

    private async Task<HttpMessageHandler> AddCertificateHandling(
        HttpClientHandler handler, Uri endpointUri, IGrpcChannelOptions options, Guid? clientCertId)
    {
        if (options.DisableServerCertificateValidation)
        {
            handler.ServerCertificateCustomValidationCallback =
                HttpClientHandler.DangerousAcceptAnyServerCertificateValidator;
        }

        // A client certificate is attached only when an id is given and the scheme is https; for
        // http the id is ignored and the provider is never called.
        if (clientCertId is null || !IsSecureEndpoint(endpointUri))
        {
            return handler;
        }

        var cert = await certificateProvider.GetCertificateContent(clientCertId.Value);
        handler.ClientCertificates.Add(cert);
        // The cleanup wrapper receives the same certificate object that was added to the handler.
        return new CertificateCleanupHttpMessageHandler(handler, cert);
    }

    private bool IsSecureEndpoint(Uri uri) =>
        uri.Scheme == Uri.UriSchemeHttps;
}
