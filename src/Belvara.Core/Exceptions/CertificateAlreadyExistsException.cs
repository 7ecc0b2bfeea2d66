/*
 * Raised when a certificate name is already taken; the name goes into the English message and is
 * passed to the localized text.
 */
using Belvara.Common.Exceptions;

namespace Belvara.Core.Exceptions
{
    public class CertificateAlreadyExistsException : BelvaraException
    {
        public CertificateAlreadyExistsException(string name)
            : base("The certificate " + name + " already exists", Belvara.Core.Resources.Strings.Exceptions_CertificateAlreadyExists, name)
        {
        }
    }
}
