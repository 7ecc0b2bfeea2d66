/*
 * Wraps a failure to convert response content of a given content type, keeping the inner exception
 * and repeating its message.
 */
using Belvara.Common.Exceptions;
using Belvara.Rest.Core.Resources;

namespace Belvara.Rest.Core.Exceptions;

public class RestScriptContentConversionException : BelvaraException
{
    public RestScriptContentConversionException(string contentType, Exception inner)
        : base(inner, "Could not convert the response content of type " + contentType + ": " + inner.Message, Strings.Exceptions_RestScriptContentConversion, contentType, inner.Message)
    {
    }
}
