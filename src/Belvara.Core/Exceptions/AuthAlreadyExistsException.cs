/*
 * Raised when an authentication with the given name already exists; the name fills both the
 * English message and the localized text.
 */
using Belvara.Common.Exceptions;

namespace Belvara.Core.Exceptions
{
    public class AuthAlreadyExistsException : BelvaraException
    {
        public AuthAlreadyExistsException(string name)
            : base("The authentication " + name + " already exists", Belvara.Core.Resources.Strings.Exceptions_AuthAlreadyExists, name)
        {
        }
    }
}
