/*
 * Turns a curl command line into a REST operation. CreateOperation parses the text, then fills the
 * operation in a fixed sequence: first the method, then endpoint, path and query from the URL,
 * then one header entry per header value, and last one request whose content type and body come
 * from the request converter. When curl gives no explicit method, GET is used for both the method
 * and the type hint.
 */
using System.Collections.Specialized;
using Belvara.Core.Api.Operations;
using Belvara.Core.Api.TextImporter;
using Belvara.Core.Curl;
using Belvara.Data.Api.Models;
using Belvara.Rest.Core.Invoker;
using Belvara.Rest.Data.Models;

namespace Belvara.Rest.Core.TextImporter;

public class CurlRestTextImporter : ITextImporter<RestOperationDetail, RestRequest>
{
    private const string DefaultHttpMethod = "GET";

    private readonly IOperationFactory<RestOperationDetail, RestRequest> _operationFactory;
    private readonly RestRequestConverter _restRequestConverter;

    public CurlRestTextImporter(IOperationFactory<RestOperationDetail, RestRequest> operationFactory, RestRequestConverter restRequestConverter)
    {
        _operationFactory = operationFactory;
        _restRequestConverter = restRequestConverter;
    }

    public string Name => "CurlRest";

    public bool CanCreateOperation(string text)
    {
        // The word anywhere in the text, in any letter case, is enough to pass this check.
        return text.Contains("curl", StringComparison.OrdinalIgnoreCase);
    }

    public IOperationWithDetail<RestOperationDetail, RestRequest> CreateOperation(string text)
    {
        var command = CurlParser.Instance.Parse(text);
        var operation = _operationFactory.Create("rest", null);
        operation.Details.Method = command.RequestCommand ?? DefaultHttpMethod;
        operation.TypeHint = command.RequestCommand ?? DefaultHttpMethod;

        ApplyUrl(command.Url, operation);

        ApplyHeaders(command.Headers, operation);

        ApplyRequest(command, operation);

        return operation;
    }

    private void ApplyRequest(CurlCliOptions command, IOperationWithDetail<RestOperationDetail, RestRequest> operation)
    {
        var request = new RestRequest();
        operation.AddRequest(request);
        (request.ContentType, request.Content) = _restRequestConverter.ParseCurlCommand(command);
    }

    private void ApplyHeaders(HttpHeaders headers, IOperationWithDetail<RestOperationDetail, RestRequest> operation)
    {
        // The headers list is replaced rather than appended to, and a header with several values
        // yields one entry per value, in the order given.
        operation.Details.Headers = new List<RestKeyValueEntry>();
        foreach (var (name, values) in headers.ByName)
        {
            foreach (var value in values)
            {
                operation.Details.Headers.Add(new RestKeyValueEntry
                {
                    Key = name,
                    Value = value,
                });
            }
        }
    }

    private void ApplyUrl(string url, IOperationWithDetail<RestOperationDetail, RestRequest> operation)
    {
        // Uri construction throws for a relative or malformed URL, so the curl URL must be
        // absolute.
        var uri = new Uri(url);

        // Endpoint keeps only the scheme, host and a non-default port. Path takes the rest without
        // the query, which is parsed below.
        operation.Details.Endpoint = uri.GetLeftPart(UriPartial.Authority);
        operation.Details.Path = uri.AbsolutePath;

        // ParseQueryString drops the leading question mark that Uri.Query keeps, and it
        // URL-decodes keys and values.
        NameValueCollection queryParameters = System.Web.HttpUtility.ParseQueryString(uri.Query);
        operation.Details.QueryParams = new List<RestKeyValueEntry>();
        // Repeated keys keep each value as its own entry, so "a=1&a=2" gives two entries in the
        // order given. Valueless keys come out with a null key and are skipped.
        for (var i = 0; i < queryParameters.Count; ++i)
        {
            var key = queryParameters.GetKey(i);
            if (key is null) continue;
            var values = queryParameters.GetValues(i);
            if (values is null) continue;
            foreach (var value in values)
            {
                operation.Details.QueryParams.Add(new RestKeyValueEntry
                {
                    Key = key,
                    Value = value,
                });
            }
        }
    }
}
