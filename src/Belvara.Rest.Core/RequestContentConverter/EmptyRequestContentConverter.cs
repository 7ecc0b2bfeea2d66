/*
 * Handles requests with no body. A curl command yields null content and conversion yields a null
 * HttpContent, so nothing is sent as the request body.
 */
using Belvara.Core.Curl;
using Belvara.Data.Api.Models;
using Belvara.Rest.Data.Models;
using System.Net.Http;
using System.Threading.Tasks;

namespace Belvara.Rest.Core.RequestContentConverter
{
    public class EmptyRequestContentConverter : IRequestContentConverter
    {
        public RestRequestContentType RequestContentType => RestRequestContentType.None;

        public object ParseCurl(CurlCliOptions command)
        {
            return null;
        }

        public Task<HttpContent> Convert(IOperationWithDetail<RestOperationDetail, RestRequest> operation, RestRequest request)
        {
            return Task.FromResult<HttpContent>(null);
        }
    }
}
