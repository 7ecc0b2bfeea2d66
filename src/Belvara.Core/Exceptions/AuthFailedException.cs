/*
 * Reports a failed or cancelled authentication with optional details, and exposes the IAuthState
 * involved through AuthState to whoever catches it.
 */
using Belvara.Common.Exceptions;
using Belvara.Core.Api.Auth;

namespace Belvara.Core.Exceptions
{
    public class AuthFailedException : BelvaraException
    {
        internal AuthFailedException(IAuthState state, string? details = null)
            : base("The authentication process has failed or was cancelled by the user.", Belvara.Core.Resources.Strings.Exceptions_Auth_CancelledOrFailed)
        {
            AuthState = state;
            this.Details = details;
        }

        public IAuthState AuthState { get; }
    }
}
