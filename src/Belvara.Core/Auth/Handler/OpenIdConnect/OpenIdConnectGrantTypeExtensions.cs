/*
 * Turns a grant type into its OAuth 2.0 grant_type string.
 */
namespace Belvara.Core.Auth.Handler.OpenIdConnect;

internal static class OpenIdConnectGrantTypeExtensions
{
    internal static string GetGrantTypeIdentifier(this OpenIdConnectGrantType grantType)
    {
        // Any value outside the three named members, such as a cast integer, throws
        // ArgumentOutOfRangeException.
        return grantType switch
        {
            OpenIdConnectGrantType.AuthorizationCode => "authorization_code",
            OpenIdConnectGrantType.ClientCredentials => "client_credentials",
            OpenIdConnectGrantType.ResourceOwnerPassword => "password",
            _ => throw new ArgumentOutOfRangeException(nameof(grantType), grantType, null)
        };
    }
}
