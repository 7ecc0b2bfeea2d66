/*
 * Base for converters whose request content is a single string. A curl command's data argument
 * becomes the content, or an empty string if it is absent. At send time the string is rendered
 * through a fresh template context and wrapped as UTF-8 StringContent. Derived classes only pick
 * the content type they handle.
 */
using Belvara.Core.Api.Templating;
using Belvara.Core.Curl;
using Belvara.Data.Api.Models;
using Belvara.Rest.Data.Models;
using Belvara.Rest.Data.Models.RequestContent;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Belvara.Rest.Core.RequestContentConverter
{
    public abstract class StringBasedRequestContentConverter : IRequestContentConverter
    {
        private readonly ITemplateService _templateService;

        protected StringBasedRequestContentConverter(ITemplateService templateService)
        {
            _templateService = templateService;
        }

        public abstract RestRequestContentType RequestContentType { get; }

        public object ParseCurl(CurlCliOptions command)
        {
            return command.Data ?? string.Empty;
        }

        public async Task<HttpContent> Convert(IOperationWithDetail<RestOperationDetail, RestRequest> operation, RestRequest request)
        {
            // Content that is not a string, including null, is treated as not loaded.
            if (request.Content is not string content)
            {
                throw new InvalidOperationException("REST request content not loaded");
            }

            using var context = _templateService.NewContext();
            content = await context.Render(content);
            // StringContent built with an encoding sets a text/plain media type with that charset;
            // no other header is set here.
            return new StringContent(content, Encoding.UTF8);
        }
    }
}
