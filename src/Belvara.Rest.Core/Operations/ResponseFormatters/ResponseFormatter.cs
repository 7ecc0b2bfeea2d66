/*
 * Picks the registered IResponseFormatter for a response content type and runs its TryFormat. Null
 * content, a type with no formatter, or a failed format all come back as false, or as null from
 * the single-argument overload.
 */
using Belvara.Rest.Data.Models;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Belvara.Rest.Core.Operations.ResponseFormatters;

public class ResponseFormatter
{
    private readonly IReadOnlyDictionary<RestResponseContentType, IResponseFormatter> _formatterByType;

    public ResponseFormatter(IEnumerable<IResponseFormatter> formatter)
    {
        // Keyed by each formatter's ContentType, so two formatters declaring the same type make
        // ToDictionary throw here.
        _formatterByType = formatter.ToDictionary(x => x.ContentType, x => x);
    }

    public string? TryFormat(RestResponseContentType contentType, string? content)
    {
        // Convenience form that returns the formatted text or null, which hides whether the input
        // was null or formatting failed.
        return TryFormat(contentType, content, out var formatted) ? formatted : null;
    }

    public bool TryFormat(RestResponseContentType contentType, string? content, [NotNullWhen(true)] out string? formatted)
    {
        if (content == null)
        {
            formatted = null;
            return false;
        }

        if (_formatterByType.TryGetValue(contentType, out var formatter))
        {
            return formatter.TryFormat(content, out formatted);
        }

        formatted = null;
        return false;
    }
}
