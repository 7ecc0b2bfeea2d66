/*
 * Always reports the Pro plan, so every paid-plan check passes and EnsurePaidPlan never throws.
 */
using Belvara.Core.Api.Subscription;
using Belvara.Data.Api.Models;

namespace Belvara.Core.Subscription;

public class ProSubscriptionPlanService : ISubscriptionPlanService
{
    public SubscriptionPlan SubscriptionPlan => SubscriptionPlan.Pro;

    public void EnsurePaidPlan(string feature)
    {
    }

    public bool HasPaidPlan()
    {
        return true;
    }
}
