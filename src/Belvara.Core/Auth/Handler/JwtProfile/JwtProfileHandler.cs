/*
 * Obtains an access token with the JWT bearer grant. It signs an RS256 assertion from the
 * configured key and claims, posts it to a token endpoint, and stores the response in the
 * TokenAuthState as an access token. The endpoint comes from the options when set, otherwise from
 * the issuer's discovery document. Issue and expiry times come from the injected TimeProvider.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using IdentityModel.Client;
using Belvara.Common.Extensions;
using Belvara.Core.Auth.Handler.Common;
using Belvara.Core.Crypto;
using Microsoft.IdentityModel.Tokens;

namespace Belvara.Core.Auth.Handler.JwtProfile;

public class JwtProfileHandler : IAuthHandler<JwtProfileOptions, TokenAuthState>
{
    /// <summary>
    /// Sent as the grant type, with the signed JWT carried in the "assertion" form parameter.
    /// </summary>
    private const string JwtBearerGrant = "urn:ietf:params:oauth:grant-type:jwt-bearer";

    private readonly HttpClient _client;
    private readonly TimeProvider _timeProvider;

    public JwtProfileHandler(HttpClient client, TimeProvider timeProvider)
    {
        _client = client;
        _timeProvider = timeProvider;
    }

    public string Name => "jwt-profile";

    public async Task HandleAuth(Guid id, JwtProfileOptions options, TokenAuthState state)
    {
        // The request is disposed after sending, and an error response is recorded in the state
        // through SetFromTokenResponse rather than thrown here.
        using var request = await BuildNewRequest(options);
        var response = await _client.RequestTokenAsync(request);
        state.SetFromTokenResponse(response, AuthTokenType.AccessToken);
    }

    private async Task<TokenRequest> BuildNewRequest(JwtProfileOptions options)
    {
        var tokenEndpoint = await ResolveTokenEndpoint(options);
        var assertion = CreateSignedJwt(options);

        var tokenRequest = new TokenRequest
        {
            Address = tokenEndpoint,
            GrantType = JwtBearerGrant,
        };
        tokenRequest.Parameters.Add("assertion", assertion);

        // Scope is sent both as a form parameter and as a claim inside the assertion, and a blank
        // scope is left out of both.
        if (!string.IsNullOrWhiteSpace(options.Scope))
        {
            tokenRequest.Parameters.Add("scope", options.Scope);
        }

        return tokenRequest;
    }

    private async Task<string> ResolveTokenEndpoint(JwtProfileOptions options)
    {
        if (!string.IsNullOrWhiteSpace(options.TokenEndpoint))
        {
            return options.TokenEndpoint;
        }

        // This policy skips the key-set, HTTPS, endpoint and issuer-name checks, and only the
        // token endpoint is read from the result.
        using var request = new DiscoveryDocumentRequest
        {
            Address = options.IdpIssuer,
            Policy =
            {
                RequireKeySet = false,
                RequireHttps = false,
                AllowHttpOnLoopback = true,
                ValidateEndpoints = false,
                ValidateIssuerName = false,
            },
        };

        var discovery = await _client.GetDiscoveryDocumentAsync(request);

        return discovery.TokenEndpoint;
    }

    private string CreateSignedJwt(JwtProfileOptions options)
    {
        // The RSA key is disposed when this method returns, so signing must finish here, which
        // WriteToken does.
        using var rsa = KeyReader.ReadRsaPrivateKey(options.SigningKey);
        var signingKey = new RsaSecurityKey(rsa);

        if (!string.IsNullOrWhiteSpace(options.KeyId))
        {
            signingKey.KeyId = options.KeyId;
        }

        var tokenDescriptor = new SecurityTokenDescriptor
        {
            Expires = _timeProvider.GetUtcNowDateTime().AddSeconds(options.ExpiryDeltaSeconds),
            IssuedAt = _timeProvider.GetUtcNowDateTime(),
            SigningCredentials = new SigningCredentials(signingKey, "RS256"),
            Claims = new Dictionary<string, object>(),
        };

        if (!string.IsNullOrWhiteSpace(options.Issuer))
        {
            tokenDescriptor.Issuer = options.Issuer;
        }

        if (!string.IsNullOrWhiteSpace(options.Audience))
        {
            tokenDescriptor.Audience = options.Audience;
        }

        if (!string.IsNullOrWhiteSpace(options.Subject))
        {
            // The subject reaches the token as a "sub" claim on a ClaimsIdentity.
            tokenDescriptor.Subject = new ClaimsIdentity([new Claim("sub", options.Subject)]);
        }

        if (!string.IsNullOrWhiteSpace(options.Scope))
        {
            tokenDescriptor.Claims["scope"] = options.Scope;
        }

        var tokenHandler = new JwtSecurityTokenHandler();
        var token = tokenHandler.CreateJwtSecurityToken(tokenDescriptor);

        return tokenHandler.WriteToken(token);
    }
}
