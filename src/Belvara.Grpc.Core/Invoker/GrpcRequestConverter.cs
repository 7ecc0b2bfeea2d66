/*
 * Turns a stored request's JSON body into a protobuf message for the operation's method. The JSON
 * text is rendered through a template context first and then parsed against the method's input
 * type. Parsing failures are rewrapped as request-specific exceptions.
 */
using System;
using System.Text.Json;
using System.Threading.Tasks;
using Google.Protobuf;
using Belvara.Core.Api.Templating;
using Belvara.Data.Api.Models;
using Belvara.Grpc.Core.Exceptions;
using Belvara.Grpc.Core.Importer;
using Belvara.Grpc.Core.Utils;
using Belvara.Grpc.Data.Models;

namespace Belvara.Grpc.Core.Invoker;

public class GrpcRequestConverter
{
    private readonly ProtoRegistryAccessor _protoRegistryAccessor;
    private readonly ProtoJsonParser _jsonParser;
    private readonly ITemplateService _templateService;

    public GrpcRequestConverter(
        ProtoRegistryAccessor protoRegistryAccessor,
        ProtoJsonParser jsonParser,
        ITemplateService templateService)
    {
        _protoRegistryAccessor = protoRegistryAccessor;
        _jsonParser = jsonParser;
        _templateService = templateService;
    }

#pragma warning disable CS8602
    public async Task<IMessage> Convert(IOperationWithDetail<GrpcOperationDetail, GrpcRequest> operation, GrpcRequest request)
    {
        var method = _protoRegistryAccessor.FindMethod(
            operation.Details.MethodFqn,
            operation.ImportStreamId);

        // A request whose JSON content has not been loaded fails here with
        // InvalidOperationException, before any template work is done.
        var json = request.JsonContent ?? throw new InvalidOperationException("content not loaded");
        using var context = _templateService.NewContext();
        // Templates are rendered on the raw JSON text, so substituted values have to leave it as
        // valid JSON for the parser.
        json = await context.Render(json);

        // Both JSON error types map to InvalidJsonRequestException and a protobuf failure maps to
        // InvalidProtobufRequestException; any other exception passes through unchanged.
        try
        {
            return _jsonParser.Parse(json, method.InputType, operation.ImportStreamId.Value);
        }
        catch (InvalidJsonException e)
        {
            throw new InvalidJsonRequestException(e);
        }
        catch (JsonException e)
        {
            throw new InvalidJsonRequestException(e);
        }
        catch (InvalidProtocolBufferException e)
        {
            throw new InvalidProtobufRequestException(e);
        }
    }
#pragma warning restore CS8602
}
