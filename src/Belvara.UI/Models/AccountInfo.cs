/*
 * Snapshot of the account state handed to the UI: identity, plan, activation state and expiry
 * dates. Setters are internal init, so only this assembly can fill an instance, and only when it
 * is created.
 */
using Belvara.Core.Models;
using Belvara.Data.Api.Models;
using System.Text.Json.Serialization;

namespace Belvara.UI.Models;

public class AccountInfo
{
  /// <summary>
  /// null! only quiets nullable checks; an instance built without setting these still holds null.
  /// </summary>
  public string Email { get; internal init; } = null!;

  public string Picture { get; internal init; } = null!;

  public string Organization { get; internal init; } = null!;

  public string JwtId { get; internal init; } = null!;

  public AccountKind? AccountKind { get; internal init; }

  public SubscriptionPlan SubscriptionPlan { get; internal init; }

  public DateTime? Expiry { get; internal init; }

  /// <summary>
  /// Null when Expiry is null, otherwise the date in the current culture's short format.
  /// </summary>
  public string? FormattedExpiry => this.Expiry?.ToShortDateString();

  public bool SignedIn { get; internal init; }
  
  public DateTime? GraceBillingPeriodExpiry { get; internal init; }
  
  public string? FormattedGraceBillingPeriodExpiry => this.GraceBillingPeriodExpiry?.ToShortDateString();

  public AccountProductActivationState ActivationState { get; internal init; }
}
