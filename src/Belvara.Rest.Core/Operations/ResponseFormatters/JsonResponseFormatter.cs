/*
 * Reformats JSON text by parsing it into a JsonElement and writing it back out with JsonUtil's
 * serializer settings.
 */
using Belvara.Common.Utils;
using Belvara.Rest.Data.Models;
using System.Text.Json;

namespace Belvara.Rest.Core.Operations.ResponseFormatters;

public class JsonResponseFormatter : IResponseFormatter
{
    public RestResponseContentType ContentType => RestResponseContentType.Json;

    public string Format(string data)
    {
        var result = JsonUtil.Deserialize<JsonElement>(data);
        return JsonUtil.Serialize(result);
    }
}
