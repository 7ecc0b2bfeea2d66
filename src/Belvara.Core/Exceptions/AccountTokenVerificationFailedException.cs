/*
 * Signals a failed token check with one fixed message and one localized text. The three
 * constructors differ only in whether they wrap an inner exception, attach a Details string, or
 * carry neither.
 */
using IdentityModel.OidcClient;
using Belvara.Common.Exceptions;
using System;

namespace Belvara.Core.Exceptions
{
    public class AccountTokenVerificationFailedException : BelvaraException
    {
        internal AccountTokenVerificationFailedException(Exception innerException)
            : base(innerException, "The token verification failed", Belvara.Core.Resources.Strings.Exceptions_Auth_TokenValidationVailed)
        {
        }

        internal AccountTokenVerificationFailedException(string details)
            : base("The token verification failed", Belvara.Core.Resources.Strings.Exceptions_Auth_TokenValidationVailed)
        {
            this.Details = details;
        }

        internal AccountTokenVerificationFailedException()
            : base("The token verification failed", Belvara.Core.Resources.Strings.Exceptions_Auth_TokenValidationVailed)
        {
        }
    }
}
