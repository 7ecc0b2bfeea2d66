/*
 * Builds a ready-to-run gRPC invoker for one stored operation. NewInvoker first renders the
 * templated endpoint, timeout and metadata fields in place on the operation's details. It then
 * resolves the method descriptor from the proto registry by fully qualified name and import
 * stream, fetches a valid auth state, and bundles these with the cancellation token into
 * GrpcInvokerOptions. GetInstance opens a channel from the rendered details and picks an invoker
 * subclass from the method's client and server streaming flags.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Google.Protobuf.Reflection;
using Belvara.Core.Api.Auth;
using Belvara.Core.Api.Invoker;
using Belvara.Core.Api.Templating;
using Belvara.Data.Api.Models;
using Belvara.Grpc.Core.Exceptions;
using Belvara.Grpc.Core.Extensions;
using Belvara.Grpc.Core.Importer;
using Belvara.Grpc.Core.Tracing;
using Belvara.Grpc.Core.Utils;
using Belvara.Grpc.Data.Models;

namespace Belvara.Grpc.Core.Invoker;

public class GrpcInvokerFactory : IOperationInvokerFactory<GrpcOperationDetail, AbstractGrpcInvoker, GrpcRequest, GrpcInvokerTracer>
{
    private readonly ProtoRegistryAccessor _protoRegistryAccessor;
    private readonly IServiceProvider _serviceProvider;
    private readonly ITemplateService _templateService;
    private readonly GrpcChannelBuilder _channelBuilder;
    private readonly IAuthProvider _authProvider;

    public GrpcInvokerFactory(
        ProtoRegistryAccessor protoRegistryAccessor,
        IServiceProvider serviceProvider,
        ITemplateService templateService,
        GrpcChannelBuilder channelBuilder,
        IAuthProvider authProvider)
    {
        _protoRegistryAccessor = protoRegistryAccessor;
        _serviceProvider = serviceProvider;
        _templateService = templateService;
        _channelBuilder = channelBuilder;
        _authProvider = authProvider;
    }

    public string Name => "grpc";

    public async Task<AbstractGrpcInvoker> NewInvoker(
        IOperationWithDetail<GrpcOperationDetail, GrpcRequest> operation,
        GrpcInvokerTracer tracer,
        CancellationToken cancellationToken)
    {
        // Rendering has to happen first, because GetInstance passes these same, now rendered,
        // details to the channel builder.
        await RenderTemplatedFields(operation);

        var methodDescriptor = _protoRegistryAccessor.FindMethod(
            operation.Details.MethodFqn,
            operation.ImportStreamId);

        var options = new GrpcInvokerOptions(
            operation,
            methodDescriptor,
            await _authProvider.GetValidAuthState(operation.AuthId, cancellationToken),
            cancellationToken);

        return await GetInstance(methodDescriptor, options, tracer);
    }

    private async Task RenderTemplatedFields(IOperationWithDetail<GrpcOperationDetail, GrpcRequest> operation)
    {
        // One template context is shared by every field rendered here and is disposed when the
        // method returns.
        using var templateContext = _templateService.NewContext();

        // A null endpoint or timeout is rendered as an empty string, so neither field is null
        // after this method.
        operation.Details.Endpoint = await templateContext.Render(operation.Details.Endpoint ?? string.Empty);
        operation.Details.Timeout = await templateContext.Render(operation.Details.Timeout ?? string.Empty);

        if (operation.Details.Metadata != null)
        {
            // A new list is built and then swapped in for the old one; keys and values are
            // rendered, while the Ignored flag is copied unchanged.
            var metadata = new List<GrpcMetadataEntry>();

            foreach (var entry in operation.Details.Metadata)
            {
                metadata.Add(new GrpcMetadataEntry
                {
                    Key = await templateContext.Render(entry.Key),
                    Value = await templateContext.Render(entry.Value),
                    Ignored = entry.Ignored
                });
            }

            operation.Details.Metadata = metadata;
        }
    }

    private async Task<AbstractGrpcInvoker> GetInstance(
        MethodDescriptor? methodDescriptor,
        GrpcInvokerOptions options,
        GrpcInvokerTracer tracer)
    {
        // Each invoker gets a new channel, built from the rendered details, the auth state and the
        // operation's client certificate id.
        var channel = await _channelBuilder.NewChannel(
            options.Operation.Details,
            options.AuthState,
            options.Operation.ClientCertificateId,
            true);

        // Both flags set selects duplex, client streaming alone selects client streaming, server
        // streaming alone selects server streaming, and neither selects unary. For example, a
        // method with IsClientStreaming false and IsServerStreaming true fails the first two
        // checks and gets a GrpcServerStreamingInvoker.
        if (methodDescriptor is { IsClientStreaming: true, IsServerStreaming: true })
        {
            return new GrpcDuplexStreamingInvoker(_serviceProvider, options, channel, tracer);
        }

        if (methodDescriptor.IsClientStreaming)
        {
            return new GrpcClientStreamingInvoker(_serviceProvider, options, channel, tracer);
        }

        if (methodDescriptor.IsServerStreaming)
        {
            return new GrpcServerStreamingInvoker(_serviceProvider, options, channel, tracer);
        }

        return new GrpcUnaryInvoker(_serviceProvider, options, channel, tracer);
    }
}
