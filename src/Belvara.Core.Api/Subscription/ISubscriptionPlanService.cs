using Belvara.Data.Api.Models;

namespace Belvara.Core.Api.Subscription;

/// <summary>
/// Service that provides information about the active editors subscription plan.
/// </summary>
public interface ISubscriptionPlanService
{
    /// <summary>
    /// Gets the current editors account / license subscription plan.
    /// </summary>
    SubscriptionPlan SubscriptionPlan { get; }

    /// <summary>
    /// Ensures that the editor currently uses a paid plan.
    /// This will throw an <see cref="InvalidOperationException"/> if the plan is not paying.
    /// </summary>
    /// <param name="feature">The feature that needs a paying plan. This will result in an Invalid operation exception.</param>
    void EnsurePaidPlan(string feature);

    /// <summary>
    /// Returns whether the editor is running in a paid plan.
    /// </summary>
    /// <returns>true if a paid plan is used.</returns>
    bool HasPaidPlan();
}
