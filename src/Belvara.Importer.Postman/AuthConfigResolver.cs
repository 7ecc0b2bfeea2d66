/*
 * Turns Postman auth blocks into AuthConfig records and returns their Ids, creating each distinct
 * configuration only once per resolver. Resolve dispatches on the auth type to a per-type method.
 * That method reads values by key from the element list and builds a dedup key from a provider
 * prefix plus those values. It then returns the Id already stored under that key, or serialises
 * new options into a fresh AuthConfig. The dictionary collects every config created, so
 * GetResolvedAuthConfigs belongs after all Resolve calls.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Belvara.Common.Cryptography;
using Belvara.Common.Utils;
using Belvara.Core.Auth.Handler.Basic;
using Belvara.Core.Auth.Handler.OpenIdConnect;
using Belvara.Core.Auth.Handler.Static;
using Belvara.Core.Auth.Handler.System;
using Belvara.Data.Models;
using Belvara.Importer.Postman.Models;

namespace Belvara.Importer.Postman;

internal class AuthConfigResolver : IDisposable
{
    /// <summary>
    /// Maps dedup key to config, so identical credentials anywhere in one import share one Id.
    /// </summary>
    private readonly Dictionary<string, AuthConfig> _authConfigsByHash = [];

    private readonly HashBuilder _hashBuilder;

    internal AuthConfigResolver()
    {
        _hashBuilder = new HashBuilder();
    }

    /// <summary>
    /// Returns null for a missing block, an unsupported type or missing required values, leaving
    /// the caller with no auth reference.
    /// </summary>
    public Guid? Resolve(Auth? auth)
    {
        if (auth == null)
        {
            return null;
        }

        return auth.Type switch
        {
            AuthType.Basic => ResolveBasicAuth(auth.Basic),
            AuthType.Apikey => ResolveApiKey(auth.ApiKey),
            AuthType.Bearer => ResolveBearerAuth(auth.Bearer),
            AuthType.Ntlm => ResolveNtlmAuth(),
            AuthType.Oauth2 => ResolveOAuth2(auth.Oauth2),
            _ => null
        };
    }

    public IEnumerable<AuthConfig> GetResolvedAuthConfigs()
    {
        return _authConfigsByHash.Values;
    }

    public void Dispose()
    {
        _hashBuilder.Dispose();
    }

    private Guid? ResolveBasicAuth(List<AuthElement>? authElements)
    {
        if (authElements == null || authElements.Count == 0)
        {
            return null;
        }

        var username = GetValueByKey(authElements, "username");
        var password = GetValueByKey(authElements, "password");

        // Both fields must be non-empty; a basic block with only a username yields no config.
        if (string.IsNullOrEmpty(username)
            || string.IsNullOrEmpty(password))
        {
            return null;
        }

        var hash = BuildHash("basic", username, password);

        if (_authConfigsByHash.TryGetValue(hash, out var existingConfig))
        {
            return existingConfig.Id;
        }

        var options = new BasicAuthOptions { Username = username, Password = password };

        return CreateAuthConfig(hash, "basic", options);
    }

    private Guid? ResolveApiKey(List<AuthElement>? authElements)
    {
        if (authElements == null || authElements.Count == 0)
        {
            return null;
        }

        var key = GetValueByKey(authElements, "key");
        var value = GetValueByKey(authElements, "value");

        // A key such as X-Api-Key yields null; an accepted value is stored verbatim as the header
        // value.
        if (string.IsNullOrEmpty(key)
            || string.IsNullOrEmpty(value)
            || !key.Equals("Authorization", StringComparison.OrdinalIgnoreCase)) // The only thing belvara supports for now
        {
            return null;
        }

        // The static prefix is shared with bearer auth, so an API key valued "Bearer abc" and a
        // bearer token "abc" produce the same key and reuse one config.
        var hash = BuildHash("static", value);

        if (_authConfigsByHash.TryGetValue(hash, out var existingConfig))
        {
            return existingConfig.Id;
        }

        var options = new StaticAuthOptions { Value = value };

        return CreateAuthConfig(hash, "static", options);
    }

    private Guid? ResolveBearerAuth(List<AuthElement>? authElements)
    {
        if (authElements == null || authElements.Count == 0)
        {
            return null;
        }

        var rawToken = GetValueByKey(authElements, "token");

        if (string.IsNullOrEmpty(rawToken))
        {
            return null;
        }

        // Prepending the scheme makes the stored value a complete header value, e.g. token abc
        // becomes "Bearer abc".
        var token = $"Bearer {rawToken}";
        var hash = BuildHash("static", token);

        if (_authConfigsByHash.TryGetValue(hash, out var existingConfig))
        {
            return existingConfig.Id;
        }

        var options = new StaticAuthOptions { Value = token };

        return CreateAuthConfig(hash, "static", options);
    }

    private Guid ResolveNtlmAuth()
    {
        // No values enter the key, so every NTLM request in an import shares one
        // system-credentials config, and this method never returns null.
        var hash = BuildHash("system");

        if (_authConfigsByHash.TryGetValue(hash, out var existingConfig))
        {
            return existingConfig.Id;
        }

        var options = new SystemCredentialsOptions();
        return CreateAuthConfig(hash, "system", options);
    }

    private Guid? ResolveOAuth2(List<AuthElement>? authElements)
    {
        if (authElements == null || authElements.Count == 0)
        {
            return null;
        }

        var scope = GetValueByKey(authElements, "scope");
        var accessTokenUrl = GetValueByKey(authElements, "accessTokenUrl");
        var authUrl = GetValueByKey(authElements, "authUrl");
        var grantType = GetValueByKey(authElements, "grant_type");
        var clientId = GetValueByKey(authElements, "clientId");
        var clientSecret = GetValueByKey(authElements, "clientSecret");
        var redirectUri = GetValueByKey(authElements, "redirect_uri");

        // No value is required here, so a block with every field missing still yields a config
        // keyed only by the prefix.
        var hash = BuildHash("oidc", scope, authUrl, accessTokenUrl, redirectUri, clientId, clientSecret, grantType);

        if (_authConfigsByHash.TryGetValue(hash, out var existingConfig))
        {
            return existingConfig.Id;
        }

        // Missing scope and client id become empty strings, any grant type other than
        // client_credentials (even a missing one) maps to AuthorizationCode, and a redirect that
        // fails Uri.TryCreate becomes null.
        var options = new OpenIdConnectOptions
        {
            Scope = scope ?? string.Empty,
            AuthorizeEndpoint = authUrl,
            TokenEndpoint = accessTokenUrl,
            RedirectUri = Uri.TryCreate(redirectUri, UriKind.RelativeOrAbsolute, out var url) ? url : null,
            ClientId = clientId ?? string.Empty,
            ClientSecret = clientSecret,
            GrantType = grantType == "client_credentials" ? OpenIdConnectGrantType.ClientCredentials : OpenIdConnectGrantType.AuthorizationCode
        };

        return CreateAuthConfig(hash, "oidc", options);
    }

    /// <summary>
    /// Stores the config under its key so later resolves with the same values return this Id.
    /// </summary>
    private Guid CreateAuthConfig<T>(string hash, string providerName, T options)
    {
        var config = new AuthConfig()
        {
            Id = Guid.NewGuid(),
            Name = providerName,
            ProviderName = providerName,
            Options = JsonUtil.SerializeToElement(options)
        };

        _authConfigsByHash[hash] = config;

        return config.Id;
    }

    /// <summary>
    /// Takes the first element whose key matches exactly, case-sensitively.
    /// </summary>
    private string? GetValueByKey(List<AuthElement>? authElements, string key)
    {
        var element = authElements?.FirstOrDefault(e => e.Key == key);

        if (element == null)
        {
            return null;
        }

        return element.Value?.GetString();
    }

    /// <summary>
    /// The provider name goes first so equal values under different providers give different keys;
    /// null values are skipped.
    /// </summary>
    private string BuildHash(string providerName, params string?[] values)
    {
        _hashBuilder.Append(providerName);

        foreach (var value in values)
        {
            if (value != null)
            {
                _hashBuilder.Append(value);
            }
        }

        // One builder serves every resolve call, so each key is finished here before the next
        // starts.
        return _hashBuilder.BuildAndReset();
    }
}
