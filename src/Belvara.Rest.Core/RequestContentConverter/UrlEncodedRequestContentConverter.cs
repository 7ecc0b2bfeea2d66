/*
 * Builds application/x-www-form-urlencoded bodies from key/value entries. From curl, the data
 * argument is split into pairs and URL-decoded into entries. At send time the enabled entries are
 * rendered through one template context and handed to FormUrlEncodedContent, which encodes them
 * again.
 */
using Belvara.Common.Extensions;
using Belvara.Core.Api.Templating;
using Belvara.Core.Curl;
using Belvara.Data.Api.Models;
using Belvara.Rest.Data.Models;
using Belvara.Rest.Data.Models.RequestContent;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;

namespace Belvara.Rest.Core.RequestContentConverter
{
    public class UrlEncodedRequestContentConverter : IRequestContentConverter
    {
        private readonly ITemplateService _templateService;

        public UrlEncodedRequestContentConverter(ITemplateService templateService)
        {
            _templateService = templateService;
        }

        public RestRequestContentType RequestContentType => RestRequestContentType.UrlEncodedForm;

        public object ParseCurl(CurlCliOptions command)
        {
            // Pairs are split on '&' and then at the first '=', so "a=1&b=x%20y" gives a→"1" and
            // b→"x y". A missing or empty data argument still yields one entry, built from the
            // empty string.
            var entries = (command.Data ?? string.Empty)
                .Split('&')
                .Select(kvp => kvp.SplitAtFirst('='))
                .Select(kvp => new RestKeyValueEntry
                {
                    Key = TryUrlDecode(kvp.Key),
                    Value = TryUrlDecode(kvp.Value),
                })
                .ToList();

            return new UrlEncodedFormRequestContent
            {
                Entries = entries,
            };
        }

        public async Task<HttpContent> Convert(IOperationWithDetail<RestOperationDetail, RestRequest> operation, RestRequest request)
        {
            if (request.Content is not UrlEncodedFormRequestContent content)
            {
                throw new InvalidOperationException("REST request content not loaded");
            }

            using var context = _templateService.NewContext();

            var renderedEntries = new List<KeyValuePair<string, string>>();
            // Disabled entries are skipped entirely, and duplicate keys are kept as separate pairs
            // in their original order.
            foreach (var (key, value, disabled) in content.Entries)
            {
                if (disabled)
                {
                    continue;
                }

                var renderedKey = await context.Render(key);
                var renderedValue = await context.Render(value);

                renderedEntries.Add(new KeyValuePair<string, string>(renderedKey, renderedValue));
            }

            return new FormUrlEncodedContent(renderedEntries);
        }

        private string TryUrlDecode(string s)
        {
            try
            {
                // UrlDecode also turns '+' into a space. If it throws, the undecoded text is kept
                // instead.
                return HttpUtility.UrlDecode(s);
            }
            catch (Exception)
            {
                return s;
            }
        }
    }
}
