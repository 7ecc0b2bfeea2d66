/*
 * Runs OpenID Connect authentication for a challenged auth handler. A challenge first tries a
 * stored refresh token. Otherwise it requests tokens by client credentials or resource owner
 * password, or prepares an authorization-code login whose state is kept for the later callback.
 * The callback finishes that login from the redirect URL. Token requests go to the configured
 * token endpoint or to the one read from the issuer's discovery document. Results and errors are
 * written into the shared auth state, and failures are logged, recorded and rethrown.
 */
using IdentityModel;
using IdentityModel.Client;
using IdentityModel.OidcClient;
using Belvara.Core.Auth.Handler.Challenge;
using Belvara.Core.Auth.Handler.Common;
using Belvara.Core.Exceptions;
using Microsoft.Extensions.Logging;

namespace Belvara.Core.Auth.Handler.OpenIdConnect;

public partial class OpenIdConnectHandler(HttpClient client, ILogger<OpenIdConnectHandler> logger) : ChallengedAuthHandler<OpenIdConnectOptions, OpenIdConnectAuthState>
{
    public override string Name => ProviderName;

    protected override async Task HandleCallback(Guid id, OpenIdConnectOptions options, OpenIdConnectAuthState state)
    {
        var url = state.CallbackUrl;
        // A missing callback URL is reported through the state rather than by throwing: the state
        // is cleared first, then the error description is set.
        if (url == null)
        {
            state.Reset();
            state.ErrorDescription = "CallbackUrl value not set";
            return;
        }

        // The query is preferred, and the fragment is used only when the query is empty or
        // whitespace. For example, a redirect ending in "#code=abc&state=xyz" has an empty Query,
        // so the fragment is processed.
        var response = string.IsNullOrWhiteSpace(url.Query) ? url.Fragment : url.Query;

        // This local OidcClient shadows the injected HttpClient for the rest of the method.
        var client = NewClient(options, state);

        var parameters = new Parameters();
        parameters.AddRange(GetNonIgnoredKeyValuePairs(options.AdditionalTokenParams));

        try
        {
            // The login state saved by HandleAuthorizationCodeChallenge is turned back into an
            // authorize state. The callback therefore relies on an earlier authorization-code
            // challenge having filled LoginState.
            var loginResult = await client.ProcessResponseAsync(response, state.LoginState.ToAuthorizeState(), parameters);
            state.SetFromLoginResult(loginResult, options.ApiTokenType);
        }
        catch (Exception ex)
        {
            // HandleException may throw its own exception in place of the rethrow below. Either
            // way, the state records the error first.
            HandleException(state, ex);
            throw;
        }
    }

    protected override async Task HandleChallenge(Guid id, OpenIdConnectOptions options, OpenIdConnectAuthState state)
    {
        try
        {
            // A stored refresh token takes precedence over the configured grant type. Once a
            // refresh request completes, the challenge ends even if the response is an error,
            // because TryRefreshToken then returns true.
            var handledByRefresh = await TryRefreshToken(options, state);
            if (handledByRefresh)
            {
                return;
            }

            // Every grant type other than the two listed, including any default value, takes the
            // authorization-code path.
            await (options.GrantType switch
            {
                OpenIdConnectGrantType.ClientCredentials => HandleClientCredentials(options, state),
                OpenIdConnectGrantType.ResourceOwnerPassword => HandleResourceOwnerPassword(options, state),
                _ => HandleAuthorizationCodeChallenge(options, state)
            });
        }
        catch (Exception ex)
        {
            HandleException(state, ex);
            throw;
        }
    }

    private async Task<bool> TryRefreshToken(OpenIdConnectOptions options, OpenIdConnectAuthState state)
    {
        if (state.RefreshToken == null)
        {
            return false;
        }

        var authParams = new Parameters();
        authParams.AddRange(GetNonIgnoredKeyValuePairs(options.AdditionalTokenParams));
        
        var address = await GetOrLoadTokenEndpoint(options);

        // The grant identifier is fixed to refresh_token here instead of coming from
        // options.GrantType.
        using var request = new RefreshTokenRequest
        {
            GrantType = OidcConstants.GrantTypes.RefreshToken,
            Parameters = authParams,
            ClientId = options.ClientId,
            ClientSecret = options.ClientSecret,
            ClientCredentialStyle = options.ClientAuthMethod.ToClientCredentialStyle(),
            Address = address,
            RefreshToken = state.RefreshToken
        };

        var tokenResponse = await client.RequestRefreshTokenAsync(request);
        // The refresh response is applied with reset false, unlike the other grants, so the stored
        // refresh token is kept when the response brings no new one.
        state.SetFromTokenResponse(tokenResponse, options.ApiTokenType, reset: false);

        return true;
    }

    private async Task HandleResourceOwnerPassword(OpenIdConnectOptions options, OpenIdConnectAuthState state)
    {
        // The state is reset before the request, so this grant's response replaces what earlier
        // flows stored.
        state.Reset();

        var authParams = new Parameters();
        authParams.AddRange(GetNonIgnoredKeyValuePairs(options.AdditionalTokenParams));
        
        var address = await GetOrLoadTokenEndpoint(options);

        using var request = new PasswordTokenRequest
        {
            GrantType = options.GrantType.GetGrantTypeIdentifier(),
            Parameters = authParams,
            ClientId = options.ClientId,
            ClientSecret = options.ClientSecret,
            ClientCredentialStyle = options.ClientAuthMethod.ToClientCredentialStyle(),
            Address = address,
            UserName = options.ResourceOwnerUserName,
            Password = options.ResourceOwnerPassword,
            Scope = options.Scope
        };

        var tokenResponse = await client.RequestPasswordTokenAsync(request);
        state.SetFromTokenResponse(tokenResponse, options.ApiTokenType);
    }

    private async Task HandleClientCredentials(OpenIdConnectOptions options, OpenIdConnectAuthState state)
    {
        state.Reset();

        var authParams = new Parameters();
        authParams.AddRange(GetNonIgnoredKeyValuePairs(options.AdditionalTokenParams));
        
        var address = await GetOrLoadTokenEndpoint(options);

        using var request = new ClientCredentialsTokenRequest
        {
            GrantType = options.GrantType.GetGrantTypeIdentifier(),
            Parameters = authParams,
            ClientId = options.ClientId,
            ClientSecret = options.ClientSecret,
            ClientCredentialStyle = options.ClientAuthMethod.ToClientCredentialStyle(),
            Address = address,
            Scope = options.Scope
        };

        var tokenResponse = await client.RequestClientCredentialsTokenAsync(request);
        state.SetFromTokenResponse(tokenResponse, options.ApiTokenType);
    }

    /// <summary>
    /// Only builds the login request, and no tokens are fetched here. The stored login state is
    /// what HandleCallback later needs to complete the exchange.
    /// </summary>
    private async Task HandleAuthorizationCodeChallenge(OpenIdConnectOptions options, OpenIdConnectAuthState state)
    {
        var client = NewClient(options, state);

        var parameters = new Parameters();
        parameters.AddRange(GetNonIgnoredKeyValuePairs(options.AdditionalLoginParams));

        var loginState = await client.PrepareLoginAsync(parameters);
        state.SetFromLoginState(loginState);
    }

    /// <summary>
    /// Options are converted anew on each call. Provider information already held in the state
    /// overrides whatever the options supply.
    /// </summary>
    private OidcClient NewClient(OpenIdConnectOptions options, OpenIdConnectAuthState state)
    {
        var clientOptions = options.ToOidcClientOptions();
        if (state.ProviderInformation != null)
        {
            clientOptions.ProviderInformation = state.ProviderInformation;
        }

        return new OidcClient(clientOptions);
    }

    /// <summary>
    /// A configured TokenEndpoint wins. Without one, every token request fetches the discovery
    /// document again, since nothing here caches it.
    /// </summary>
    private async Task<string> GetOrLoadTokenEndpoint(OpenIdConnectOptions options)
    {
        return options.TokenEndpoint
               ?? (await LoadDiscoveryDocument(options)).TokenEndpoint;
    }

    private async Task<DiscoveryDocumentResponse> LoadDiscoveryDocument(OpenIdConnectOptions options)
    {
        // Discovery targets the issuer and applies the same discovery policy the OidcClient
        // options carry, so both paths validate the document alike.
        using var request = new DiscoveryDocumentRequest
        {
            Address = options.Issuer,
            Policy = options.ToOidcClientOptions().Policy.Discovery
        };

        return await client.GetDiscoveryDocumentAsync(request);
    }

    private void HandleException(TokenAuthState state, Exception ex)
    {
        logger.LogWarning(ex, $"error handling oidc callback");
        state.SetFromException(ex);

        // Discovery failures are recognized by exception type plus an ordinal message prefix
        // match. The wrapping exception thrown here escapes the caller's catch in place of its
        // plain rethrow.
        if (ex is InvalidOperationException && IsDiscoveryDocumentError(ex))
        {
            throw new OidcDiscoveryDocumentLoadException(ex);
        }
    }

    private bool IsDiscoveryDocumentError(Exception e)
    {
        return e.Message.StartsWith(ErrorLoadingDiscoveryDocumentPrefix, StringComparison.Ordinal);
    }

    private IEnumerable<KeyValuePair<string, string>> GetNonIgnoredKeyValuePairs(IEnumerable<OpenIdConnectAdditionalParameter> parameters)
    {
        // Entries marked Ignored are dropped. The rest are passed through in order, duplicate keys
        // included.
        return parameters.Where(p => !p.Ignored).Select(p => new KeyValuePair<string, string>(p.Key, p.Value));
    }
}
