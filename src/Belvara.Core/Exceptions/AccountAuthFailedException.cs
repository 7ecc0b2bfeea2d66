/*
 * Signals a failed sign-in and carries localized user-facing text. It either wraps an exception
 * thrown during authentication or is built from an OIDC client Result, whose error and description
 * become Details.
 */
using IdentityModel.OidcClient;
using Belvara.Common.Exceptions;
using System;

namespace Belvara.Core.Exceptions
{
    public class AccountAuthFailedException : BelvaraException
    {
        internal AccountAuthFailedException(Exception innerException)
            : base(innerException, "The authentication process has failed", Belvara.Core.Resources.Strings.Exceptions_Auth_Failed)
        {
        }

        internal AccountAuthFailedException(Result result)
            : base("The authentication process has failed or was cancelled by the user.", Belvara.Core.Resources.Strings.Exceptions_Auth_CancelledOrFailed)
        {
            this.Details = result.Error;

            if (!string.IsNullOrEmpty(result.ErrorDescription))
            {
                // For example, Error "access_denied" with the description "denied by user" gives
                // Details "access_denied (denied by user)".
                this.Details = this.Details + " (" + result.ErrorDescription + ")";
            }
        }
    }
}
