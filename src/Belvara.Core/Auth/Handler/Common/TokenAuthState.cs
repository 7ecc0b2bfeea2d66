/*
 * Holds the outcome of a token request: the tokens, their UTC expiry and any error text, filled
 * from a login result, a token response or an exception. ApiTokenType picks which token follows
 * the Bearer prefix. Validity needs that token to be non-blank and the expiry to be set and still
 * in the future. The exception and login-result paths always clear earlier state first, and the
 * token-response path clears it unless the caller passes reset false, so tokens from an earlier
 * success don't outlive a later failure.
 */
using IdentityModel.Client;
using IdentityModel.OidcClient;
using Belvara.Core.Api.Auth;
using Belvara.Core.Exceptions;

namespace Belvara.Core.Auth.Handler.Common;

public partial class TokenAuthState : IAuthState
{
    public string HeaderPrefix => "Bearer";

    /// <summary>
    /// An unrecognised token type or a missing token yields an empty value, which IsValid treats as
    /// invalid.
    /// </summary>
    public string NonPrefixedAuthValue
        => ApiTokenType switch
           {
               AuthTokenType.AccessToken => AccessToken ?? string.Empty,
               AuthTokenType.IdToken => IdToken ?? string.Empty,
               AuthTokenType.RefreshToken => RefreshToken ?? string.Empty,
               _ => string.Empty,
           };

    /// <summary>
    /// Expiry is compared with UtcNow, so it must be stored in UTC; a null expiry is never valid.
    /// </summary>
    public bool IsValid
        => !string.IsNullOrWhiteSpace(NonPrefixedAuthValue)
           && Expiry != null
           && DateTime.UtcNow < Expiry;

    public void EnsureValid()
    {
        if (!IsValid)
        {
            throw new AuthFailedException(this, ErrorDescription);
        }
    }

    /// <summary>
    /// Clears the tokens, expiry and error text but leaves ApiTokenType as it was.
    /// </summary>
    public virtual void Reset()
    {
        AccessToken = null;
        IdToken = null;
        RefreshToken = null;
        Expiry = null;
        ErrorDescription = string.Empty;
    }

    public void SetFromException(Exception ex)
    {
        Reset();
        SetError(ex.Message, ex.GetType().Name);
    }

    public void SetFromLoginResult(LoginResult result, AuthTokenType tokenType)
    {
        if (result is { IsError: false, TokenResponse: not null })
        {
            SetFromTokenResponse(result.TokenResponse, tokenType, reset: true);
        }
        else
        {
            Reset();
            SetError(result.Error, result.ErrorDescription);
        }
    }

    /// <summary>
    /// When reset is false, an error response keeps the earlier tokens, and a success keeps an
    /// earlier id or refresh token that the response omits.
    /// </summary>
    public void SetFromTokenResponse(TokenResponse response, AuthTokenType tokenType, bool reset = true)
    {
        if (reset)
        {
            Reset();
        }

        if (response.IsError)
        {
            SetError(response.Error, response.ErrorDescription);
            return;
        }

        ApiTokenType = tokenType;
        // Expiry is counted from receipt: ExpiresIn 3600 received at 12:00:00 UTC gives 13:00:00.
        // An ExpiresIn of 0 leaves the state already expired.
        Expiry = DateTime.UtcNow.AddSeconds(response.ExpiresIn);
        AccessToken = response.AccessToken;

        if (response.IdentityToken != null)
        {
            IdToken = response.IdentityToken;
        }

        if (response.RefreshToken != null)
        {
            RefreshToken = response.RefreshToken;
        }
    }

    /// <summary>
    /// Joins the two parts as "error (description)", so "invalid_grant" plus "bad assertion"
    /// becomes "invalid_grant (bad assertion)". A blank description leaves only the error. From an
    /// exception, the message is the error and the type name is the part in parentheses.
    /// </summary>
    private void SetError(string? error, string? errorDescription)
    {
        ErrorDescription = error!;

        if (!string.IsNullOrWhiteSpace(errorDescription))
        {
            ErrorDescription += $" ({errorDescription})";
        }
    }
}
