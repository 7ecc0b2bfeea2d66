/*
 * Builds a gRPC operation from grpcurl command text. CreateOperation parses the command and turns
 * the method path into dotted form. It then finds the first import stream holding that method and
 * creates the operation for it. Endpoint and call settings, request body and metadata are applied
 * in that order. An unknown method or a non-JSON format throws, so no operation is returned.
 */
namespace Belvara.Grpc.Core.TextImporter.GrpCurl;

using System;
using Belvara.Core.Api.Operations;
using Belvara.Core.Api.TextImporter;
using Belvara.Data.Api.Models;
using Belvara.Grpc.Core.Exceptions;
using Belvara.Grpc.Core.Importer;
using Belvara.Grpc.Core.Operations;
using Belvara.Grpc.Data.Models;

public class GrpCurlTextImporter : ITextImporter<GrpcOperationDetail, GrpcRequest>
{
    private const char GrpCurlMethodServiceSeparator = '/';
    private const char BelvaraMethodServiceSeparator = '.';
    private readonly GrpcOperationTemplateProvider _templateProvider;
    private readonly ProtoRegistryAccessor _protoRegistryAccessor;
    private readonly IOperationFactory<GrpcOperationDetail, GrpcRequest> _operationFactory;

    public GrpCurlTextImporter(
        GrpcOperationTemplateProvider templateProvider,
        ProtoRegistryAccessor protoRegistryAccessor,
        IOperationFactory<GrpcOperationDetail, GrpcRequest> operationFactory)
    {
        this._templateProvider = templateProvider;
        this._protoRegistryAccessor = protoRegistryAccessor;
        this._operationFactory = operationFactory;
    }

    public string Name => "GrpCurl";

    /// <summary>
    /// Only a case-insensitive substring test, so any text containing "grpcurl" is accepted here
    /// even if parsing later fails.
    /// </summary>
    public bool CanCreateOperation(string text)
        => text.Contains(GrpCurlParser.CommandName, StringComparison.OrdinalIgnoreCase);

    public IOperationWithDetail<GrpcOperationDetail, GrpcRequest> CreateOperation(string text)
    {
        var options = GrpCurlParser.Instance.Parse(text);

        // Every slash is replaced, e.g. "pkg.Greeter/SayHello" becomes "pkg.Greeter.SayHello", the
        // form used for the registry lookup.
        options.Method = options.Method.Replace(GrpCurlMethodServiceSeparator, BelvaraMethodServiceSeparator);

        if (!this._protoRegistryAccessor.TryGetFirstImportStreamIdByMethodFqn(options.Method, out var importStreamId))
        {
            throw new GrpcMethodNotFoundException(options.Method);
        }

        var operation = this._operationFactory.Create("grpc", importStreamId);

        this.ApplyEndpoint(options, operation);
        this.ApplyData(options, operation);
        this.ApplyMetadata(options, operation);

        return operation;
    }

    private void ApplyEndpoint(GrpCurlOptions options, IOperationWithDetail<GrpcOperationDetail, GrpcRequest> operation)
    {
        // The template is applied before the fields below are set, so these assignments are
        // written after it.
        this._templateProvider.ApplyTemplate(operation, options.Method);
        operation.Details.Endpoint = (options.PlainText == true ? "http://" : "https://") + options.Endpoint;

        if (options.Insecure.HasValue)
        {
            operation.Details.DisableServerCertificateValidation = options.Insecure.Value;
        }

        if (options.MaxMessageSize.HasValue)
        {
            operation.Details.MaxReceiveMessageSize = options.MaxMessageSize.Value;
        }

        if (options.MaxTimeInSeconds.HasValue)
        {
            // Seconds become a string with an "s" suffix, e.g. 2.5 becomes "2.5s".
            operation.Details.Timeout = $"{options.MaxTimeInSeconds.Value}s";
        }
    }

    private void ApplyData(GrpCurlOptions options, IOperationWithDetail<GrpcOperationDetail, GrpcRequest> operation)
    {
        // Anything other than the exact, case-sensitive "json", including null, throws before a
        // request is added.
        if (options.Format != "json")
        {
            throw new GrpcTextImportUnsupportedFormat(options.Format);
        }

        var request = new GrpcRequest();
        // The request is attached before it is filled; without -d the request template supplies
        // the body instead of the command's data.
        operation.AddRequest(request);

        if (options.Data == null)
        {
            this._templateProvider.ApplyTemplate(operation, request);
            return;
        }

        request.JsonContent = options.Data;
    }

    private void ApplyMetadata(GrpCurlOptions options, IOperationWithDetail<GrpcOperationDetail, GrpcRequest> operation)
    {
        // Creates the list when missing, then appends headers in command order; duplicate keys are
        // kept as separate entries.
        operation.Details.Metadata ??= [];

        foreach (var (key, value) in options.Headers)
        {
            operation.Details.Metadata.Add(new GrpcMetadataEntry
            {
                Key = key,
                Value = value,
            });
        }
    }
}
