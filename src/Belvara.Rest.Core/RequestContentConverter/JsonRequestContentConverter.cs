/*
 * Sends the templated request text as a UTF-8 body for JSON requests. All behaviour comes from the
 * string-based base class.
 */
using Belvara.Core.Api.Templating;
using Belvara.Rest.Data.Models;

namespace Belvara.Rest.Core.RequestContentConverter
{
    public class JsonRequestContentConverter : StringBasedRequestContentConverter
    {
        public JsonRequestContentConverter(ITemplateService templateService) : base(templateService)
        {
        }

        public override RestRequestContentType RequestContentType => RestRequestContentType.Json;
    }
}
