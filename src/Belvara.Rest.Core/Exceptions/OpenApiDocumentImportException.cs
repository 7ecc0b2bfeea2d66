/*
 * Wraps a failure to import an OpenAPI document. It keeps the inner exception and repeats its
 * message next to the path.
 */
using Belvara.Common.Exceptions;
using Belvara.Rest.Core.Resources;

namespace Belvara.Rest.Core.Exceptions;

public class OpenApiDocumentImportException : BelvaraException
{
    public OpenApiDocumentImportException(string path, Exception inner)
        : base(inner, "Could not import the OpenAPI document " + path + ": " + inner.Message, Strings.Exceptions_OpenApiDocumentImport, path, inner.Message)
    {
    }
}
