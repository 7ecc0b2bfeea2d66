/*
 * Adds OpenID Connect login state to the token auth state, and asks for a user challenge whenever
 * a login URL exists. SetFromLoginState calls Reset before copying an authorize state, so each new
 * attempt starts from a fresh login state.
 */
namespace Belvara.Core.Auth.Handler.OpenIdConnect;

using Belvara.Core.Auth.Handler.Challenge;
using Belvara.Core.Auth.Handler.Common;
using System;
using IdentityModel.OidcClient;

public class OpenIdConnectAuthState : TokenAuthState, IChallengedAuthState
{
    public OpenIdConnectLoginState LoginState { get; set; } = new();

    public ProviderInformation? ProviderInformation { get; set; }

    public Uri? LoginUrl => this.LoginState.LoginUrl;

    public Uri? LoginEndBaseUrl => this.LoginState.RedirectUri;

    public bool LoginRequired => this.LoginState.LoginUrl is not null;

    public bool UserChallengeNeeded => this.LoginRequired;

    public Uri? CallbackUrl
    {
        get => this.LoginState.CallbackUrl;
        set => this.LoginState.CallbackUrl = value;
    }

    /// <summary>
    /// A URI counts as a callback only if the redirect URI is its base. With no redirect URI, the
    /// null result is not equal to true, so this returns false.
    /// </summary>
    public bool IsCallback(Uri uri) => this.LoginState.RedirectUri?.IsBaseOf(uri) == true;

    public override void Reset()
    {
        base.Reset();

        this.LoginState = new OpenIdConnectLoginState();
    }

    public void SetFromLoginState(AuthorizeState authState)
    {
        this.Reset();

        this.LoginState.SetFrom(authState);
    }
}
