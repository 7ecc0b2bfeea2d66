/*
 * Signals a multipart entry with no name, pairing an English message with a resource text.
 */
using Belvara.Common.Exceptions;
using Belvara.Rest.Core.Resources;

namespace Belvara.Rest.Core.Exceptions;

public class EmptyMultipartNameException : BelvaraException
{
    public EmptyMultipartNameException()
        : base("A multipart entry has no name", Strings.Exceptions_EmptyMultipartName)
    {
    }
}
