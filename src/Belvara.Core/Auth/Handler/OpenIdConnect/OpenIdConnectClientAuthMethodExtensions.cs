/*
 * Maps a client auth method to IdentityModel's credential style: Basic goes to the Authorization
 * header, anything else to the post body.
 */
using IdentityModel.Client;

namespace Belvara.Core.Auth.Handler.OpenIdConnect;

internal static class OpenIdConnectClientAuthMethodExtensions
{
    internal static ClientCredentialStyle ToClientCredentialStyle(this OpenIdConnectClientAuthMethod method)
    {
        return method == OpenIdConnectClientAuthMethod.Basic ? ClientCredentialStyle.AuthorizationHeader : ClientCredentialStyle.PostBody;
    }
}
