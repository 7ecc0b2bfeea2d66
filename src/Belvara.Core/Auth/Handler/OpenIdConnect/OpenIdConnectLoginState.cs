/*
 * Holds a pending login between steps and converts to and from IdentityModel's AuthorizeState,
 * mapping LoginUrl to StartUrl and Uri fields to strings.
 */
using IdentityModel.OidcClient;

namespace Belvara.Core.Auth.Handler.OpenIdConnect;

public class OpenIdConnectLoginState
{
    public Uri? CallbackUrl { get; set; }
    public Uri? LoginUrl { get; set; }
    public Uri? RedirectUri { get; set; }
    public string? State { get; set; }
    public string? CodeVerifier { get; set; }

    public AuthorizeState ToAuthorizeState()
    {
        // Null Uri properties become null strings; CallbackUrl is not carried over.
        return new AuthorizeState { State = this.State, CodeVerifier = this.CodeVerifier, RedirectUri = this.RedirectUri?.ToString(), StartUrl = this.LoginUrl?.ToString() };
    }

    public void SetFrom(AuthorizeState authState)
    {
        // new Uri throws on a null or relative string; if RedirectUri fails, LoginUrl, State and
        // CodeVerifier are already overwritten.
        this.LoginUrl = new Uri(authState.StartUrl);
        this.State = authState.State;
        this.CodeVerifier = authState.CodeVerifier;
        this.RedirectUri = new Uri(authState.RedirectUri);
    }
}
