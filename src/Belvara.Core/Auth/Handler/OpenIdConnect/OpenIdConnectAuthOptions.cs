/*
 * Two enums that choose the OpenID Connect grant type and how client credentials are sent.
 */
namespace Belvara.Core.Auth.Handler.OpenIdConnect
{
    public enum OpenIdConnectGrantType
    {
        AuthorizationCode,
        ClientCredentials,
        ResourceOwnerPassword,
    }

    public enum OpenIdConnectClientAuthMethod
    {
        None,
        Basic,
        FormPostBody,
    }
}
