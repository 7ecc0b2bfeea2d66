/*
 * Configures an OpenID Connect client: the record holds issuer, endpoints, credentials, grant
 * settings and extra parameters, and ToOidcClientOptions builds IdentityModel's OidcClientOptions
 * from them. With an Issuer the library discovers endpoints; without one, the explicit authorize
 * and token endpoints are supplied as provider information.
 */
using IdentityModel.OidcClient;
using Belvara.Common;
using Belvara.Core.Auth.Handler.Common;

namespace Belvara.Core.Auth.Handler.OpenIdConnect;

public record OpenIdConnectOptions
{
    private const string DefaultRedirectUri = "https://example.com";
    private const string DefaultIssuer = "belvara";

    public Uri? RedirectUri { get; set; }
    public string? Issuer { get; set; }
    public string? TokenEndpoint { get; set; }
    public string? AuthorizeEndpoint { get; set; }
    public string ClientId { get; set; } = string.Empty;
    public string? ClientSecret { get; set; }
    public string? ResourceOwnerUserName { get; set; }
    public string? ResourceOwnerPassword { get; set; }
    public string Scope { get; set; } = string.Empty;
    public AuthTokenType ApiTokenType { get; set; }
    public OpenIdConnectGrantType GrantType { get; set; }
    public OpenIdConnectClientAuthMethod ClientAuthMethod { get; set; } = OpenIdConnectClientAuthMethod.FormPostBody;
    public EquatableList<OpenIdConnectAdditionalParameter> AdditionalLoginParams { get; set; } = [];
    public EquatableList<OpenIdConnectAdditionalParameter> AdditionalTokenParams { get; set; } = [];

    /// <summary>
    /// A whitespace-only Issuer disables discovery yet still reaches Authority unchanged, since
    /// only null falls back to the default issuer.
    /// </summary>
    private bool UseDiscovery => !string.IsNullOrWhiteSpace(this.Issuer);

    internal OidcClientOptions ToOidcClientOptions()
    {
        // A null RedirectUri uses the default constant, and LoadProfile false skips the userinfo
        // request after login.
        var oidcClientOptions = new OidcClientOptions
        {
            Authority = this.Issuer ?? DefaultIssuer,
            Scope = this.Scope,
            ClientId = this.ClientId,
            ClientSecret = this.ClientSecret,
            RedirectUri = this.RedirectUri?.ToString() ?? DefaultRedirectUri,
            ProviderInformation = this.UseDiscovery ? null : new ProviderInformation { IssuerName = DefaultIssuer, AuthorizeEndpoint = this.AuthorizeEndpoint, TokenEndpoint = this.TokenEndpoint },

            TokenClientCredentialStyle = this.ClientAuthMethod.ToClientCredentialStyle(),
            LoadProfile = false,
        };

        // These settings relax the library's defaults: identity tokens need no signature,
        // discovery needs no key set, accepts plain HTTP, and skips endpoint and issuer-name
        // validation.
        oidcClientOptions.Policy.RequireIdentityTokenSignature = false;
        oidcClientOptions.Policy.Discovery.RequireKeySet = false;
        oidcClientOptions.Policy.Discovery.RequireHttps = false;
        oidcClientOptions.Policy.Discovery.AllowHttpOnLoopback = true;
        oidcClientOptions.Policy.Discovery.ValidateEndpoints = false;
        oidcClientOptions.Policy.Discovery.ValidateIssuerName = false;

        return oidcClientOptions;
    }
}
