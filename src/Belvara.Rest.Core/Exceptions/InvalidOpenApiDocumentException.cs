/*
 * Reports an OpenAPI document that could not be read. JoinErrors joins every diagnostic error
 * message with ", " and runs twice, once for the message and once for the resource arguments.
 */
using Belvara.Common.Exceptions;
using Belvara.Rest.Core.Resources;
using Microsoft.OpenApi.Readers;

namespace Belvara.Rest.Core.Exceptions;

public class InvalidOpenApiDocumentException : BelvaraException
{
    public InvalidOpenApiDocumentException(string path, OpenApiDiagnostic diagnostic)
        : base("Invalid OpenAPI document " + path + ": " + JoinErrors(diagnostic), Strings.Exceptions_InvalidOpenApiDocument, path, JoinErrors(diagnostic))
    {
    }

    private static string JoinErrors(OpenApiDiagnostic diagnostic) => string.Join(", ", diagnostic.Errors.Select(e => e.Message));
}
