/*
 * Immutable snapshot of an account: subscription plan, encrypted tokens, profile fields, token
 * expiry, sign-in flag, grace billing expiry and product activation state. The internal init
 * setters let only code in the same assembly fill it, and record equality compares every property.
 */
using Belvara.Data.Api.Models;

namespace Belvara.Core.Models;

public record AccountInfo
{
    public SubscriptionPlan SubscriptionPlan { get; internal init; }
    public string? EncryptedRefreshToken { get; internal init; }
    public string? EncryptedAccessToken { get; internal init; }

    public string? Picture { get; internal init; }
    public string? Email { get; internal init; }
    public string? Organization { get; internal init; }
    public string? JwtId { get; internal init; }
    public AccountKind? AccountKind { get; internal init; }

    public DateTime? Expiry { get; internal init; }

    public bool SignedIn { get; internal init; }

    public DateTime? GraceBillingPeriodExpiry { get; internal init; }

    public AccountProductActivationState ActivationState { get; internal init; }
}
