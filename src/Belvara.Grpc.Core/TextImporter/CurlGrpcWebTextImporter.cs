/*
 * Turns a pasted curl command that posts a grpc-web request into a gRPC operation.
 * CanCreateOperation is a cheap text test, while CreateOperation parses the command and derives
 * the service.method name from the last two URL path segments. It then finds the first import
 * stream that defines that method and creates the operation there. The operation gets its mode
 * from Content-Type, its template and endpoint from the URL, one request whose JSON comes from the
 * decoded body, and metadata from the remaining headers.
 */
using Belvara.Core.Api.Operations;
using Belvara.Core.Api.TextImporter;
using Belvara.Core.Curl;
using Belvara.Data.Api.Models;
using Belvara.Grpc.Core.Exceptions;
using Belvara.Grpc.Core.Importer;
using Belvara.Grpc.Core.Models;
using Belvara.Grpc.Core.Operations;
using Belvara.Grpc.Core.Utils;
using Belvara.Grpc.Data.Models;

namespace Belvara.Grpc.Core.TextImporter;

public class CurlGrpcWebTextImporter(
    GrpcOperationTemplateProvider templateProvider,
    ProtoJsonFormatterFactory jsonFormatterFactory,
    ProtoRegistryAccessor protoRegistryAccessor,
    IOperationFactory<GrpcOperationDetail, GrpcRequest> operationFactory)
    : ITextImporter<GrpcOperationDetail, GrpcRequest>
{
    /// <summary>
    /// Content-Type is already expressed through Details.Mode, so neither header is copied into
    /// metadata; names match regardless of case.
    /// </summary>
    private static readonly IReadOnlySet<string> SkippedHeaderNames =
        new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "Accept", "Content-Type"
        };

    private const char UrlPathSeparator = '/';

    public string Name => "CurlGrpcWeb";

    public bool CanCreateOperation(string text)
    {
        if (!text.Contains("curl", StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }

        // Both the word curl and the header text must appear, compared ignoring case, and the
        // header must be written with exactly one space after the colon to match.
        return text.Contains("Content-Type: application/grpc-web", StringComparison.OrdinalIgnoreCase) ||
               text.Contains("Content-Type: application/grpc-web-text", StringComparison.OrdinalIgnoreCase);
    }

    public IOperationWithDetail<GrpcOperationDetail, GrpcRequest> CreateOperation(string text)
    {
        var options = CurlParser.Instance.Parse(text);
        var methodFqn = GetMethodFqn(options.Url);

        // If no import stream defines the method, no operation is created and
        // GrpcMethodNotFoundException is thrown.
        if (!protoRegistryAccessor.TryGetFirstImportStreamIdByMethodFqn(methodFqn, out var importStreamId))
        {
            throw new GrpcMethodNotFoundException(methodFqn);
        }

        var operation = operationFactory.Create("grpc", importStreamId);

        operation.Details.Mode = GetMode(options.Headers.ContentType?.MediaType);

        // ApplyUrlInfos applies the method template before ApplyData runs, and ApplyData then
        // looks the method up through operation.Details.MethodFqn.
        ApplyUrlInfos(options.Url, operation, methodFqn);
        ApplyData(options.DataRaw, operation);
        ApplyMetadata(options.Headers, operation);

        return operation;
    }

    private string GetMethodFqn(string url)
    {
        var uri = new Uri(url);
        // AbsolutePath excludes the query, and empty segments from doubled or trailing slashes are
        // dropped; for a path /api/pkg.Greeter/SayHello the last two segments give
        // pkg.Greeter.SayHello.
        var pathAndQuery = uri.AbsolutePath.Split(UrlPathSeparator, StringSplitOptions.RemoveEmptyEntries);

        if (pathAndQuery.Length < 2)
        {
            throw new GrpcTextImportMalformedUrlException(url);
        }

        var method = pathAndQuery.Last();
        var service = pathAndQuery[^2];

        return string.Join('.', service, method);
    }

    private void ApplyMetadata(
        HttpHeaders headers,
        IOperationWithDetail<GrpcOperationDetail, GrpcRequest> operation)
    {
        operation.Details.Metadata ??= [];

        foreach (var (key, values) in headers.ByName)
        {
            if (SkippedHeaderNames.Contains(key))
            {
                continue;
            }

            foreach (var value in values)
            {
                // Each value of a multi-valued header becomes its own entry with the same key,
                // appended after any entries already present.
                operation.Details.Metadata!.Add(new GrpcMetadataEntry { Key = key, Value = value });
            }
        }
    }

    private void ApplyData(string? dataStr, IOperationWithDetail<GrpcOperationDetail, GrpcRequest> operation)
    {
        var request = new GrpcRequest();
        operation.AddRequest(request);

        // With no body, the request is filled from the method's template instead of from decoded
        // data.
        if (dataStr is null)
        {
            templateProvider.ApplyTemplate(operation, request);
            return;
        }

        var method = protoRegistryAccessor.FindMethod(operation.Details.MethodFqn, operation.ImportStreamId);
        // The body is read as base64 of the message bytes, and a leading grpc-web data frame
        // header is dropped when present. Invalid base64 throws FormatException.
        var data = Convert.FromBase64String(dataStr);
        // Example: bytes 00 00 00 00 03 followed by three bytes give length 3, which fits the 3
        // remaining bytes, so only those 3 are kept; a first byte other than 0, or a length larger
        // than the rest, leaves the bytes whole.
        if (data.Length >= 5 && data[0] == 0)
        {
            var length = (uint)(data[1] << 24 | data[2] << 16 | data[3] << 8 | data[4]);
            if (length <= (uint)(data.Length - 5))
            {
                data = data[5..(5 + (int)length)];
            }
        }

        var message = new ReflectionMessage(method.InputType, data);
        var jsonFormatter = jsonFormatterFactory.CreateFormatter(operation.ImportStreamId);

        request.JsonContent = jsonFormatter.Format(message);
    }

    private void ApplyUrlInfos(
        string url,
        IOperationWithDetail<GrpcOperationDetail, GrpcRequest> operation,
        string methodFqn)
    {
        templateProvider.ApplyTemplate(operation, methodFqn);

        // The cut is by length: the tail pkg.Greeter/SayHello has the same 20 characters as
        // pkg.Greeter.SayHello, so removing it and the trailing slash leaves the base address;
        // this holds only when the URL ends with the service and method segments.
        operation.Details.Endpoint = url[..^methodFqn.Length].TrimEnd(UrlPathSeparator);
    }

    /// <summary>
    /// Lowercasing makes the match case-insensitive, and null or any other media type falls back to
    /// GrpcWeb.
    /// </summary>
    private GrpcMode GetMode(string? mediaType)
    {
        // https://github.com/grpc/grpc-web/blob/master/PROTOCOL-WEB.md#protocol
        return mediaType?.ToLowerInvariant() switch
        {
            "application/grpc-web-text" => GrpcMode.GrpcWebText,
            _ => GrpcMode.GrpcWeb
        };
    }
}
