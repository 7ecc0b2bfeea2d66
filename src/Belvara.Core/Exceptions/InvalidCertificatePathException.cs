/*
 * Raised for a certificate whose path is invalid. No inner exception is kept, and a null path is
 * passed through despite the !.
 */
using Belvara.Common.Exceptions;

namespace Belvara.Core.Exceptions
{
    public class InvalidCertificatePathException : BelvaraException
    {
        public InvalidCertificatePathException(string certName, string? path)
            : base("Certificate " + certName + " has invalid path " + path, Belvara.Core.Resources.Strings.Exceptions_Certificate_InvalidCertificatePath, certName, path!)
        {
        }
    }
}
