/*
 * Auth state for challenge-based login: it holds the login URLs, whether login is required, and a
 * settable callback URL matched with IsCallback.
 */
using System;
using Belvara.Core.Api.Auth;

namespace Belvara.Core.Auth.Handler.Challenge
{
    public interface IChallengedAuthState : IAuthState
    {
        Uri LoginUrl { get; }

        Uri LoginEndBaseUrl { get; }

        bool LoginRequired { get; }

        Uri? CallbackUrl { get; set; }

        bool IsCallback(Uri uri);
    }
}
