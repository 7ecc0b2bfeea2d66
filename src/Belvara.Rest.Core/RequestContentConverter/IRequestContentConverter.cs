/*
 * Each converter serves one request content type: it turns parsed curl command-line options into
 * an object and builds the HttpContent for a request of a REST operation.
 */
using Belvara.Core.Curl;
using Belvara.Data.Api.Models;
using Belvara.Rest.Data.Models;

namespace Belvara.Rest.Core.RequestContentConverter
{
    public interface IRequestContentConverter
    {
        RestRequestContentType RequestContentType { get; }

        object ParseCurl(CurlCliOptions command);

        Task<HttpContent> Convert(IOperationWithDetail<RestOperationDetail, RestRequest> operation, RestRequest request);
    }
}
