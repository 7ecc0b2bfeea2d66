/*
 * Turns Insomnia authentication entries into auth configs and returns their ids, reusing one
 * config when entries have the same key settings. Resolve picks a handler by the entry's type
 * string. Each handler checks its required fields and builds a hash from a provider name plus the
 * relevant values. It returns the id already stored under that hash, or else creates, serializes
 * and stores a new config. The config dictionary and the hash builder are shared across calls, so
 * every id returned stays listed by GetResolvedAuthConfigs, and all resolving happens before
 * Dispose.
 */
using Belvara.Common.Cryptography;
using Belvara.Common.Utils;
using Belvara.Core.Auth.Handler.Basic;
using Belvara.Core.Auth.Handler.OpenIdConnect;
using Belvara.Core.Auth.Handler.Static;
using Belvara.Core.Auth.Handler.System;
using Belvara.Data.Models;
using Belvara.Importer.Insomnia.Models;

namespace Belvara.Importer.Insomnia;

class AuthConfigResolver : IDisposable
{
    private readonly HashBuilder _hashBuilder;
    /// <summary>
    /// Keyed by BuildHash output, so the same provider name and values always map to one config and
    /// one id.
    /// </summary>
    private readonly Dictionary<string, AuthConfig> _authConfigsByHash = [];

    internal AuthConfigResolver()
    {
        _hashBuilder = new();
    }

    public Guid? Resolve(Authentication? auth)
    {
        // A null entry, or a type not listed here, falls to the default arm and yields null,
        // meaning no auth.
        return auth?.Type switch
        {
            "basic" => this.ResolveBasicAuth(auth),
            "apikey" => this.ResolveApiKey(auth),
            "bearer" => this.ResolveBearerAuth(auth),
            "ntlm" => this.ResolveNtlmAuth(),
            "oauth2" => this.ResolveOAuth2(auth),
            _ => null
        };
    }

    public IEnumerable<AuthConfig> GetResolvedAuthConfigs()
    {
        // This is the live values view, so configs resolved after the call still appear in it.
        return _authConfigsByHash.Values;
    }

    public void Dispose()
    {
        _hashBuilder.Dispose();
    }

    private Guid? ResolveBasicAuth(Authentication authentication)
    {
        // Both parts are required; an empty username or password yields no config.
        if (string.IsNullOrEmpty(authentication.Username) || string.IsNullOrEmpty(authentication.Password))
        {
            return null;
        }

        var hash = this.BuildHash(
            "basic",
            authentication.Username,
            authentication.Password);

        if (_authConfigsByHash.TryGetValue(hash, out var existingAuthConfig))
        {
            return existingAuthConfig.Id;
        }

        var options = new BasicAuthOptions
        {
            Username = authentication.Username,
            Password = authentication.Password
        };

        return this.CreateAuthConfig(hash, "basic", options);
    }

    private Guid? ResolveApiKey(Authentication authentication)
    {
        var headerName = authentication.Key;
        var headerValue = authentication.Value;

        // Only an API key sent as the Authorization header is kept, and the name is compared
        // case-insensitively; any other header name yields null.
        if (string.IsNullOrEmpty(headerName) || string.IsNullOrEmpty(headerValue) || !headerName.Equals("Authorization", StringComparison.OrdinalIgnoreCase))
        {
            return null;
        }

        // This uses the same "static" hash prefix as bearer tokens. An API key value "Bearer abc"
        // and a bearer entry with token "abc" and no prefix therefore resolve to one config.
        var hash = this.BuildHash("static", headerValue);

        if (_authConfigsByHash.TryGetValue(hash, out var existingAuthConfig))
        {
            return existingAuthConfig.Id;
        }

        var options = new StaticAuthOptions
        {
            Value = headerValue
        };

        return this.CreateAuthConfig(hash, "static", options);
    }

    private Guid? ResolveBearerAuth(Authentication authentication)
    {
        var token = authentication.Token;

        if (string.IsNullOrEmpty(token))
        {
            return null;
        }

        // With no prefix, token "abc" becomes the header value "Bearer abc"; with prefix "Token"
        // it becomes "Token abc".
        var prefix = string.IsNullOrEmpty(authentication.Prefix) ? "Bearer" : authentication.Prefix;
        var headerValue = $"{prefix} {token}";
        var hash = this.BuildHash("static", headerValue);

        if (_authConfigsByHash.TryGetValue(hash, out var existingAuthConfig))
        {
            return existingAuthConfig.Id;
        }

        var options = new StaticAuthOptions
        {
            Value = headerValue
        };

        return this.CreateAuthConfig(hash, "static", options);
    }

    /// <summary>
    /// Takes no credentials, so all NTLM entries share one system-credentials config whose hash
    /// comes from the provider name alone.
    /// </summary>
    private Guid ResolveNtlmAuth()
    {
        var hash = this.BuildHash("system");

        if (!_authConfigsByHash.TryGetValue(hash, out var existingAuthConfig))
        {
            return this.CreateAuthConfig(hash, "system", new SystemCredentialsOptions());
        }

        return existingAuthConfig.Id;
    }

    private Guid? ResolveOAuth2(Authentication authentication)
    {
        var scope = authentication.Scope ?? string.Empty;
        var accessTokenUrl = authentication.AccessTokenUrl;
        var authorizationUrl = authentication.AuthorizationUrl;
        var grantType = authentication.GrantType;
        var clientId = authentication.ClientId ?? string.Empty;
        var clientSecret = authentication.ClientSecret;
        var redirectUrl = authentication.RedirectUrl;

        // The boolean is hashed as its string form, and BuildHash leaves null values out.
        var hash = this.BuildHash(
            "oidc",
            scope,
            authorizationUrl,
            accessTokenUrl,
            redirectUrl,
            clientId,
            clientSecret,
            grantType,
            $"{authentication.CredentialsInBody}",
            authentication.Username,
            authentication.Password);

        if (_authConfigsByHash.TryGetValue(hash, out var existingAuthConfig))
        {
            return existingAuthConfig.Id;
        }

        // A redirect URL that is null or cannot be parsed leaves RedirectUri null. Grant types
        // "password" and "client_credentials" map to their own flows, and anything else, including
        // null, becomes authorization code. CredentialsInBody selects form-body client auth,
        // otherwise Basic.
        var options = new OpenIdConnectOptions
        {
            Scope = scope,
            AuthorizeEndpoint = authorizationUrl,
            TokenEndpoint = accessTokenUrl,
            RedirectUri = Uri.TryCreate(redirectUrl, UriKind.RelativeOrAbsolute, out var uri) ? uri : null,
            ClientId = clientId,
            ClientSecret = clientSecret,
            GrantType = authentication.GrantType switch
            {
                "password" => OpenIdConnectGrantType.ResourceOwnerPassword,
                "client_credentials" => OpenIdConnectGrantType.ClientCredentials,
                _ => OpenIdConnectGrantType.AuthorizationCode
            },
            ResourceOwnerPassword = authentication.Password,
            ResourceOwnerUserName = authentication.Username,
            ClientAuthMethod = authentication.CredentialsInBody
                ? OpenIdConnectClientAuthMethod.FormPostBody
                : OpenIdConnectClientAuthMethod.Basic,
        };
        return this.CreateAuthConfig(hash, "oidc", options);
    }

    private Guid CreateAuthConfig<T>(string hash, string providerName, T options)
    {
        // Name and ProviderName both take the provider name, and the options are stored as a JSON
        // element. The new random id is what later lookups with the same hash return.
        var authConfig = new AuthConfig
        {
            Id = Guid.NewGuid(),
            Name = providerName,
            ProviderName = providerName,
            Options = JsonUtil.SerializeToElement(options),
        };

        _authConfigsByHash[hash] = authConfig;

        return authConfig.Id;
    }

    /// <summary>
    /// The provider name goes first, so equal values under different providers give different
    /// hashes. The builder is shared across calls, so two BuildHash calls must not run at the same
    /// time.
    /// </summary>
    private string BuildHash(string providerName, params string?[] values)
    {
        _hashBuilder.Append(providerName);
        foreach (var value in values)
        {
            if (value is null)
            {
                continue;
            }

            _hashBuilder.Append(value);
        }

        return _hashBuilder.BuildAndReset();
    }
}
