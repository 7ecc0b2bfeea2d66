/*
 * Manages the signed-in account. It gets tokens from an OIDC browser login, a refresh-token
 * exchange or a product key. Each token is checked against an issuer looked up in the service
 * provider by the token's issuer claim. The claims become an AccountInfo with encrypted tokens,
 * saved through AppInfoService. Startup restoration, login, logout and refresh share one lock, and
 * LogoutInAcquiredLock must run only while that lock is held. Subscription expiry plus a five-day
 * grace window decides the effective plan.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using IdentityModel;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Browser;
using Belvara.Common;
using Belvara.Common.Extensions;
using Belvara.Core.Account.Membreco;
using Belvara.Core.AppInfos;
using Belvara.Core.Api;
using Belvara.Core.Crypto;
using Belvara.Core.Exceptions;
using Belvara.Core.Models;
using Belvara.Core.Telemetry;
using Belvara.Data.Api.Models;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.IdentityModel.Tokens;

namespace Belvara.Core.Account;

public sealed class AccountService : IAppStartedHook, IAccountService, IDisposable
{
    /// <summary>
    /// Added to the plan expiry. A paid plan that lapsed less than five days ago keeps its plan in
    /// the grace state, and the stored GraceBillingPeriodExpiry is the expiry plus this span.
    /// </summary>
    private static readonly TimeSpan GraceBillingPeriod = TimeSpan.FromDays(5);

    private readonly OidcClient _client;
    private readonly AppInfoService _appInfoService;
    private readonly ILogger<AccountService> _logger;
    /// <summary>
    /// Serializes startup restoration, login, logout and refresh; ActivateProductKey does not take
    /// it.
    /// </summary>
    private readonly SimpleLock _lock = new();
    private readonly LocalUserCryptoService _crypto;
    private readonly TelemetryServiceFacade _telemetry;
    private readonly TimeProvider _timeProvider;
    private readonly IServiceProvider _serviceProvider;
    private readonly IMembrecoProductKeysClient _membrecoProductKeysClient;

    public AccountService(
        IBrowser browser,
        AppInfoService appInfoService,
        ILogger<AccountService> logger,
        LocalUserCryptoService crypto,
        TelemetryServiceFacade telemetry,
        TimeProvider timeProvider,
        IServiceProvider serviceProvider,
        IMembrecoProductKeysClient membrecoProductKeysClient)
    {
        _appInfoService = appInfoService;
        _logger = logger;
        _crypto = crypto;
        _telemetry = telemetry;
        _timeProvider = timeProvider;
        _serviceProvider = serviceProvider;
        _membrecoProductKeysClient = membrecoProductKeysClient;

        // The offline_access scope asks the provider for a refresh token, which TryRefreshLogin
        // later exchanges. Both HTTP handlers pass the user's default credentials to the system
        // proxy.
        _client = new OidcClient(new OidcClientOptions
        {
            Browser = browser,
            Authority = "https://customers.vendor.example",
            ClientId = "YOUR_CLIENT_ID",
            RedirectUri = "https://app.vendor.example",
            Scope = "openid profile offline_access",
#pragma warning disable CA5399
            // See excluded rules .editorconfig
            BackchannelHandler = new HttpClientHandler { DefaultProxyCredentials = CredentialCache.DefaultCredentials },
            RefreshTokenInnerHttpHandler = new HttpClientHandler { DefaultProxyCredentials = CredentialCache.DefaultCredentials },
#pragma warning restore CA5399
        });
    }

    AppStartedHookOrder IAppStartedHook.GetAppStartedExecutionOrder() => AppStartedHookOrder.AccountService;

    public async Task AppStarted()
    {
        // With nothing stored, startup leaves the service signed out and schedules no refresh.
        if (_appInfoService.AppInfo.AccountInfo.EncryptedAccessToken == null)
        {
            return;
        }

        try
        {
            using (await _lock.AcquireAsync())
            {
                var accessToken = _crypto.Decrypt(_appInfoService.AppInfo.AccountInfo.EncryptedAccessToken);
                var refreshToken = _crypto.Decrypt(_appInfoService.AppInfo.AccountInfo.EncryptedRefreshToken);

                // updateTokens stays false here, unlike every other caller. The claims are
                // validated again and plan expiry is recomputed against the current time.
                await UpdateAccountInfo(accessToken, refreshToken);
            }
        }
        catch (Exception e)
        {
            // Any decryption, validation or save failure clears the account. The using block has
            // already released the lock, so Logout can acquire it.
            _logger.LogError(e, "Could not initialize account info");
            await Logout();
            return;
        }

        // Runs unawaited after the lock is released; TryRefreshLogin catches and logs failures
        // that occur inside its lock.
        _ = Task.Run(() => TryRefreshLogin());
    }

    public async Task Login()
    {
        try
        {
            using (await _lock.AcquireAsync())
            {
                var loginResult = await _client.LoginAsync();
                if (loginResult.IsError)
                {
                    // This exception, like any other failure in the block, is logged by the catch
                    // below and rethrown wrapped in a new AccountAuthFailedException.
                    throw new AccountAuthFailedException(loginResult);
                }

                await UpdateAccountInfo(loginResult.AccessToken, loginResult.RefreshToken, true);

                await _telemetry.LoggedIn(_appInfoService.AppInfo);
            }
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error during account login");
            throw new AccountAuthFailedException(e);
        }
    }

    public async Task Logout()
    {
        using var locker = await _lock.AcquireAsync();

        // Sent before the account is cleared, so telemetry still sees the signed-in AppInfo.
        await _telemetry.LoggedOut(_appInfoService.AppInfo);

        await LogoutInAcquiredLock();
    }

    public async Task TryRefreshLogin(CancellationToken cancellationToken = default)
    {
        // With no stored refresh token there is nothing to exchange, so the method returns without
        // taking the lock.
        if (_appInfoService.AppInfo.AccountInfo.EncryptedRefreshToken == null)
        {
            return;
        }

        // A failure while acquiring the lock happens outside the try and reaches the caller
        // unlogged.
        using var locker = await _lock.AcquireAsync(cancellationToken);
        try
        {
            var refreshToken = _crypto.Decrypt(_appInfoService.AppInfo.AccountInfo.EncryptedRefreshToken);

            var refreshResult = await _client.RefreshTokenAsync(refreshToken, cancellationToken: cancellationToken);
            if (refreshResult.IsError)
            {
                _logger.LogError("Error during token refresh {Error} ({ErrorDescription})", refreshResult.Error, refreshResult.ErrorDescription);
                // A rejected refresh signs the user out; the lock is already held, so the in-lock
                // variant is used.
                await LogoutInAcquiredLock();
                return;
            }

            await UpdateAccountInfo(refreshResult.AccessToken, refreshResult.RefreshToken, true);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Could not refresh user auth");

            // Other exceptions are only logged, and the current account stays signed in.
            if (e is CryptographyException)
            {
                // This could mean the user was deleted. Kinda a hack, but works for now.
                await LogoutInAcquiredLock();
            }
        }
    }

    public async Task ActivateProductKey(string key)
    {
        // Malformed keys, unknown issuers and keys that fail their issuer's validation are
        // rejected here, before the kind check.
        var (issuer, _) = await ValidateToken(key);
        if (issuer.Kind != AccountKind.ProductKey)
        {
            throw new AccountTokenVerificationFailedException("Issuer is not allowed for product keys");
        }

        // The key itself is stored as the access token with no refresh token. UpdateAccountInfo
        // validates it again and derives plan and expiry from its claims.
        await UpdateAccountInfo(key, null, true);

        await _telemetry.ProductKeyActivated(_appInfoService.AppInfo);

        _ = Task.Run(async () =>
        {
            // We can do this security, since the JTI is unknown to any external party, only the account
            try
            {
                // JwtId was set from the key's jti claim by UpdateAccountInfo above. A failed call
                // is only logged and does not undo the activation.
                await _membrecoProductKeysClient.Activate(new MembrecoProductKeyMetadata(_appInfoService.AppInfo.AccountInfo.JwtId!, _appInfoService.AppInfo.InstallationId));
            }
            catch (Exception e)
            {
                _logger.LogInformation(e, "Could not log product key activation");
            }
        });
    }

    private async Task LogoutInAcquiredLock()
    {
        // Read before SetAccountInfo(null) clears them, because the deactivation call needs the
        // old key's id.
        var oldJti = _appInfoService.AppInfo.AccountInfo.JwtId;
        var wasProductKey = _appInfoService.AppInfo.AccountInfo.AccountKind == AccountKind.ProductKey;

        await _appInfoService.SetAccountInfo(null, true);

        if (wasProductKey)
        {
            _ = Task.Run(async () =>
            {
                // We can do this security, since the JTI is unknown to any external party, only the account
                try
                {
                    await _membrecoProductKeysClient.Deactivate(new MembrecoProductKeyMetadata(oldJti!, _appInfoService.AppInfo.InstallationId));
                }
                catch (Exception e)
                {
                    _logger.LogInformation(e, "Could not log product key deactivation");
                }
            });
        }
    }

    private async Task UpdateAccountInfo(string accessToken, string? refreshToken, bool updateTokens = false)
    {
        var (issuer, claims) = await ValidateToken(accessToken);

        var claimString = claims.GetValueOrDefault("kr_plan");
        // A missing or unrecognized plan claim falls back to Free; matching ignores case.
        if (!Enum.TryParse(claimString, ignoreCase: true, out SubscriptionPlan subscriptionPlan))
        {
            _logger.LogWarning("Couldn't recognize subscription plan {Plan}", claimString);
            subscriptionPlan = SubscriptionPlan.Free;
        }

        var expiry = GetExpiry(claims);
        var (plan, state) = CheckExpiry(subscriptionPlan, expiry);

        // GraceBillingPeriodExpiry is set only inside the grace window. For example, an expiry two
        // days ago gives a value three days from now; otherwise it is null.
        var accountInfo = new AccountInfo
        {
            JwtId = claims.GetValueOrDefault("jti"),
            Email = claims.GetValueOrDefault("email"),
            Organization = claims.GetValueOrDefault("kr_org"),
            Picture = claims.GetValueOrDefault("picture"),
            EncryptedAccessToken = _crypto.Encrypt(accessToken),
            EncryptedRefreshToken = _crypto.Encrypt(refreshToken),
            SubscriptionPlan = plan,
            Expiry = expiry,
            AccountKind = issuer.Kind,
            SignedIn = true,
            GraceBillingPeriodExpiry = IsInGraceBillingPeriod(expiry) ? expiry!.Value.Add(GraceBillingPeriod) : null,
            ActivationState = state,
        };

        await _appInfoService.SetAccountInfo(accountInfo, updateTokens);
    }

    private async Task<TokenValidationResult> ValidateToken(string accessToken)
    {
        try
        {
            var handler = new JwtSecurityTokenHandler();
            // Parsed without verification so the issuer can be read; a malformed token ends up in
            // the catches below.
            var jwt = handler.ReadJwtToken(accessToken);

            // We dont have anything else to validate the issuer in an TOFU manner.
            var issuer = GetIssuer(jwt.Issuer);

            var parameters = issuer.BuildTokenValidationParameters();
            if (parameters != null)
            {
                var result = await handler.ValidateTokenAsync(accessToken, parameters);

                if (!result.IsValid)
                {
                    // Rethrown so that the SecurityTokenException catch below maps it to a
                    // verification failure; other exception types propagate unchanged.
                    throw result.Exception;
                }
            }

            // Claim types that occur more than once are dropped entirely. For example, two aud
            // claims leave no aud key, while a single email claim maps to its value.
            var claims = jwt.Claims
                .GroupBy(x => x.Type)
                .Where(x => !x.Skip(1).Any())
                .ToDictionary(x => x.Key, x => x.Select(y => y.Value).Single());

            return new TokenValidationResult(issuer, claims);
        }
        catch (ArgumentException)
        {
            // Both catches discard the original exception, so callers see only
            // AccountTokenVerificationFailedException.
            throw new AccountTokenVerificationFailedException();
        }
        catch (SecurityTokenException)
        {
            throw new AccountTokenVerificationFailedException();
        }
    }

    /// <summary>
    /// The token's iss value is the service key; only issuers registered as keyed
    /// IAccountTokenIssuer services are accepted.
    /// </summary>
    private IAccountTokenIssuer GetIssuer(string issuer) =>
        _serviceProvider.GetKeyedService<IAccountTokenIssuer>(issuer)
            ?? throw new AccountTokenVerificationFailedException("Issuer is not allowed: " + issuer);

    private (SubscriptionPlan Plan, AccountProductActivationState State) CheckExpiry(SubscriptionPlan plan, DateTime? expiry)
    {
        // Free plans are active whatever their expiry, and a paid plan is active while its expiry
        // is in the future. A null expiry fails the lifted comparison, so a paid plan without one
        // ends as Free and Expired.
        if (plan == SubscriptionPlan.Free || expiry > _timeProvider.GetLocalNowDateTime())
        {
            _logger.LogInformation("Your {Plan} plan will be ok until {Expiry}", plan, expiry);
            return (plan, AccountProductActivationState.Active);
        }

        // Example: a paid plan that expired two days ago stays paid as InGracePeriod, while one
        // that expired six days ago comes back as Free and Expired.
        if (IsInGraceBillingPeriod(expiry))
        {
            _logger.LogWarning("Account plan {Plan} has expired {Expiry} but is in grace period", plan, expiry);
            return (plan, AccountProductActivationState.InGracePeriod);
        }

        _logger.LogWarning("Account plan {Plan} has expired {Expiry}", plan, expiry);
        return (SubscriptionPlan.Free, AccountProductActivationState.Expired);
    }

    private DateTime? GetExpiry(IReadOnlyDictionary<string, string> claimValues)
    {
        if (!claimValues.TryGetValue("kr_exp", out var exp))
        {
            return null;
        }

        if (!long.TryParse(exp, out var value))
        {
            _logger.LogWarning("Failure during parsing of expiry {Expiry}", exp);
            return null;
        }

        // kr_exp holds Unix seconds and is converted to local time, matching the local clock that
        // the expiry checks compare against.
        var expiry = DateTimeOffset.FromUnixTimeSeconds(value);
        return expiry.LocalDateTime;
    }

    /// <summary>
    /// False for a null expiry; true only when the expiry is past but within GraceBillingPeriod of
    /// now.
    /// </summary>
    private bool IsInGraceBillingPeriod(DateTime? expiry) => expiry < _timeProvider.GetLocalNowDateTime() && expiry!.Value.Add(GraceBillingPeriod) > _timeProvider.GetLocalNowDateTime();

    public void Dispose() => _lock.Dispose();

    private record TokenValidationResult(IAccountTokenIssuer Issuer, IReadOnlyDictionary<string, string> Claims);
}
