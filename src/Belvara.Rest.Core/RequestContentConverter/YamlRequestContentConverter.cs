/*
 * Sends the templated request text as a UTF-8 body for YAML requests. All behaviour comes from the
 * string-based base class.
 */
using Belvara.Core.Api.Templating;
using Belvara.Rest.Data.Models;

namespace Belvara.Rest.Core.RequestContentConverter
{
    public class YamlRequestContentConverter : StringBasedRequestContentConverter
    {
        public YamlRequestContentConverter(ITemplateService templateService) : base(templateService)
        {
        }

        public override RestRequestContentType RequestContentType => RestRequestContentType.Yaml;
    }
}
