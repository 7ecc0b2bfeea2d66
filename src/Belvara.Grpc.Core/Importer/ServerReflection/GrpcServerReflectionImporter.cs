/*
 * Imports protobuf file descriptors from a running gRPC server through the v1alpha server
 * reflection protocol and hands them to the base importer as a FileDescriptorSet. The endpoint is
 * first rendered through the template service. A channel is then built, passing auth state and a
 * client certificate id only under a paid plan. Over one duplex reflection call the importer lists
 * all services, asks for the file defining each one, then requests by file name any dependency
 * still absent, for a bounded number of rounds. Requests and responses share one stream and are
 * paired by count, so each read consumes exactly as many responses as requests it wrote.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using System.Threading;
using System.Threading.Tasks;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using Grpc.Core;
using Grpc.Core.Utils;
using Grpc.Reflection.V1Alpha;
using Belvara.Common.Cryptography;
using Belvara.Common.Exceptions;
using Belvara.Common.Extensions;
using Belvara.Core.Api.Auth;
using Belvara.Core.Api.Cache;
using Belvara.Core.Api.Subscription;
using Belvara.Core.Api.Templating;
using Belvara.Grpc.Core.Exceptions;
using Belvara.Grpc.Core.Extensions;
using Belvara.Grpc.Core.Resources;
using Belvara.Grpc.Core.Utils;
using Belvara.Grpc.Data.Models.Importer;
using Microsoft.Extensions.Logging;
using ServerReflectionClient = Grpc.Reflection.V1Alpha.ServerReflection.ServerReflectionClient;

namespace Belvara.Grpc.Core.Importer.ServerReflection;

public class GrpcServerReflectionImporter : BaseGrpcImporter<GrpcServerReflectionImporterOptions>
{
    private const string Wildcard = "*";
    /// <summary>
    /// Caps the dependency-fetch rounds: the loop stops once a round finds nothing missing or after
    /// the twentieth round that still added files, whichever comes first.
    /// </summary>
    private const int MaxDependencyDepth = 20;

    private readonly GrpcChannelBuilder _channelBuilder;
    private readonly ILogger<GrpcServerReflectionImporter> _logger;
    private readonly ITemplateService _templateService;
    private readonly IAuthProvider _authProvider;
    private readonly ISubscriptionPlanService _subscriptionPlanService;

    public GrpcServerReflectionImporter(
        ProtoRegistryAccessor protoRegistryAccessor,
        GrpcChannelBuilder channelBuilder,
        ILogger<GrpcServerReflectionImporter> logger,
        ICacheService cacheService,
        ITemplateService templateService,
        IAuthProvider authProvider,
        ISubscriptionPlanService subscriptionPlanService) : base(protoRegistryAccessor, cacheService)
    {
        this._channelBuilder = channelBuilder;
        this._logger = logger;
        this._templateService = templateService;
        this._authProvider = authProvider;
        this._subscriptionPlanService = subscriptionPlanService;
    }

    public override string Name => "GrpcServerReflection";

    public override string CacheType => "grpc-sr-importer";

    protected override async Task<FileDescriptorSet> ImportFileDescriptors(GrpcServerReflectionImporterOptions options)
    {
        var fileDescriptorProtos = await this.ImportViaServerReflection(options);

        var descriptorSet = new FileDescriptorSet();
        descriptorSet.File.AddRange(fileDescriptorProtos);
        return descriptorSet;
    }

    protected override async Task<GrpcServerReflectionImporterOptions> RenderOptions(
        GrpcServerReflectionImporterOptions options)
    {
        var templateContext = this._templateService.NewContext();
        GrpcServerReflectionImporterOptions renderedOptions;
        try
        {
            renderedOptions = options.ShallowCopy();
            // A null endpoint is rendered as an empty string rather than passed to the template
            // context.
            renderedOptions.Endpoint = await templateContext.Render(renderedOptions.Endpoint ?? string.Empty);
            return renderedOptions;
        }
        finally
        {
            // Disposal sits in finally so the template context is released even when rendering
            // throws.
            templateContext.Dispose();
        }
    }

    /// <summary>
    /// Endpoint and certificate id are hashed with the stream id, so importing the same stream
    /// against another endpoint or certificate yields a distinct cache key.
    /// </summary>
    protected override string ComputeCacheKey(Guid importStreamId, GrpcServerReflectionImporterOptions options)
    {
        using var hashBuilder = new HashBuilder();
        hashBuilder.Append(importStreamId);
        hashBuilder.Append(options.Endpoint);
        hashBuilder.Append(options.ClientCertificateId);
        return hashBuilder.BuildAndReset();
    }

    private async Task<IReadOnlyCollection<FileDescriptorProto>> ImportViaServerReflection(
        GrpcServerReflectionImporterOptions options)
    {
        try
        {
            // Without a paid plan neither auth state nor a client certificate id reaches the
            // channel builder; the plan check is made separately for each.
            var authState = this._subscriptionPlanService.HasPaidPlan()
                ? await this._authProvider.GetValidAuthState(options.AuthId, CancellationToken.None)
                : null;

            var certId = this._subscriptionPlanService.HasPaidPlan() ? options.ClientCertificateId : null;

            using var channel = await this._channelBuilder.NewChannel(options, authState, certId);
            var client = new ServerReflectionClient(channel);
            // This single bidirectional call carries every later request and response, and is
            // disposed when the method exits.
            using var call = client.ServerReflectionInfo();

            var services = await this.ReadAllServices(call);
            var fileDescriptorProtos = (await this.ReadFileDescriptorsBySymbol(call, services)).Select(
                byteString => FileDescriptorProto.Parser.ParseFrom(byteString)).ToList();

            var dependencyDepth = 0;
            // Each round adds the files the previous round's files depend on; for example a round
            // adding 3 files bumps the depth and loops, and a round adding 0 ends the loop without
            // bumping it.
            while (await this.RetrieveAndAddMissingDependencies(call, fileDescriptorProtos) > 0
                   && ++dependencyDepth < MaxDependencyDepth)
            {
                this._logger.LogInformation("Transitive dependencies were not sent by the server, fetching them manually");
            }

            // Completing the request stream tells the server no further reflection requests will
            // follow.
            await call.RequestStream.CompleteAsync();

            return fileDescriptorProtos;
        }
        catch (Exception exception) when (exception is not BelvaraException)
        {
            // Only exceptions that are not BelvaraException are wrapped here; BelvaraException
            // instances propagate unchanged.
            throw new GrpcServerReflectionImporterException(exception);
        }
    }

    private async Task<int> RetrieveAndAddMissingDependencies(
        AsyncDuplexStreamingCall<ServerReflectionRequest, ServerReflectionResponse> call,
        List<FileDescriptorProto> fileDescriptorProtos)
    {
        // For example, if a.proto depends on b.proto and c.proto and only a.proto and b.proto are
        // held, c.proto is missing; the set ensures a file needed by several others is requested
        // once.
        var dependedUponProtoNames = fileDescriptorProtos.SelectMany(x => x.Dependency).ToHashSet();
        var foundProtoNames = fileDescriptorProtos.Select(x => x.Name).ToHashSet();
        var missingProtoNames = dependedUponProtoNames.Where(d => !foundProtoNames.Contains(d)).ToList();

        if (missingProtoNames.Count == 0)
        {
            return 0;
        }

        var missingDescriptors = (await this.ReadFileDescriptorsByFileName(call, missingProtoNames)).Select(
            byteString => FileDescriptorProto.Parser.ParseFrom(byteString)).ToList();

        fileDescriptorProtos.AddRange(missingDescriptors);
        // The count returned drives the caller's loop, and zero ends it.
        return missingDescriptors.Count;
    }

    private async Task<IReadOnlyCollection<string>> ReadAllServices(
        AsyncDuplexStreamingCall<ServerReflectionRequest, ServerReflectionResponse> call)
    {
        // ListServices with "*" asks the server for every service it exposes.
        await call.RequestStream.WriteAsync(new ServerReflectionRequest { ListServices = Wildcard });

        // MoveNext returning false means the server closed the response stream without answering.
        if (!await call.ResponseStream.MoveNext())
        {
            throw new GrpcServerReflectionImporterException(Strings.GrpcServerReflection_NoResponseReceived);
        }

        this.ValidateResponse(call.ResponseStream.Current);

        // Service names are returned so they can be sent as symbols in the next step.
        return call.ResponseStream.Current.ListServicesResponse.Service.Select(s => s.Name).ToList();
    }

    private async Task<IReadOnlyCollection<ByteString>> ReadFileDescriptorsBySymbol(
        AsyncDuplexStreamingCall<ServerReflectionRequest, ServerReflectionResponse> call,
        IReadOnlyCollection<string> symbols)
    {
        // Passing false leaves the request stream open so further requests, such as dependency
        // lookups, can be written on the same call.
        await call.RequestStream.WriteAllAsync(symbols.Select(s => new ServerReflectionRequest
        {
            FileContainingSymbol = s,
        }), false);

        // Exactly one response is read per symbol written, keeping the shared stream aligned for
        // later reads.
        var responses = await call.ResponseStream.Take(symbols.Count).ToList();
        this.ValidateResponses(responses);

        // A single response can carry several serialized descriptors, so they are flattened into
        // one list.
        return responses.SelectMany(r => r.FileDescriptorResponse.FileDescriptorProto).ToList();
    }

    private async Task<IReadOnlyCollection<ByteString>> ReadFileDescriptorsByFileName(
        AsyncDuplexStreamingCall<ServerReflectionRequest, ServerReflectionResponse> call,
        IReadOnlyCollection<string> fileNames)
    {
        // As with symbol lookups, the request stream stays open after these writes.
        await call.RequestStream.WriteAllAsync(fileNames.Select(f => new ServerReflectionRequest
        {
            FileByFilename = f,
        }), false);

        var responses = await call.ResponseStream.Take(fileNames.Count).ToList();
        this.ValidateResponses(responses);

        return responses.SelectMany(r => r.FileDescriptorResponse.FileDescriptorProto).ToList();
    }

    private void ValidateResponses(IEnumerable<ServerReflectionResponse> responses)
    {
        // Every error response is gathered before throwing, so all failures appear together,
        // joined by newlines, in one exception.
        var errors = responses.Select(r => r.ErrorResponse).WhereNotNull().ToList();

        if (errors.Count > 0)
        {
            throw new GrpcServerReflectionImporterException(
                Strings.GrpcServerReflection_ErrorResponse,
                string.Join(Environment.NewLine, errors.Select(this.BuildErrorMessage)));
        }
    }

    private void ValidateResponse(ServerReflectionResponse response)
    {
        // ListServices is answered by a single response, so only that one is checked.
        if (response.ErrorResponse != null)
        {
            throw new GrpcServerReflectionImporterException(
                Strings.GrpcServerReflection_ErrorResponse, this.BuildErrorMessage(response.ErrorResponse));
        }
    }

    private string BuildErrorMessage(ErrorResponse r)
    {
        // For example, error code 5 with message "not found" yields "5: not found".
        return $"{r.ErrorCode}: {r.ErrorMessage}";
    }
}
