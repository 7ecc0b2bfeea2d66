/*
 * Names the three token kinds an auth handler may deal with.
 */
namespace Belvara.Core.Auth.Handler.Common
{
    public enum AuthTokenType
    {
        AccessToken,
        IdToken,
        RefreshToken,
    }
}
