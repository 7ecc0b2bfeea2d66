/*
 * Defines a formatter for one response content type; the default TryFormat wraps Format so that
 * null input or any exception thrown reports false with a null result.
 */
using Belvara.Rest.Data.Models;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Belvara.Rest.Core.Operations.ResponseFormatters;

public interface IResponseFormatter
{
    RestResponseContentType ContentType { get; }

    string Format(string content);

    bool TryFormat(string content, [NotNullWhen(true)] out string? formatted)
    {
        if (content == null)
        {
            formatted = null;
            return false;
        }

        try
        {
            formatted = Format(content);
            return true;
        }
        catch (Exception)
        {
            formatted = null;
            return false;
        }
    }
}
