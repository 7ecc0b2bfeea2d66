/*
 * Reads the current subscription plan from the account info held by the app info service on every
 * access, and throws PaidPlanRequiredException for the named feature when that plan is not above
 * Free.
 */
using Belvara.Core.Api.Subscription;
using Belvara.Core.AppInfos;
using Belvara.Core.Exceptions;
using Belvara.Data.Api.Models;

namespace Belvara.Core.Subscription;

public class AccountInfoSubscriptionPlanService : ISubscriptionPlanService
{
    private readonly AppInfoService appInfoService;

    public AccountInfoSubscriptionPlanService(AppInfoService appInfoService)
    {
        this.appInfoService = appInfoService;
    }

    public SubscriptionPlan SubscriptionPlan => this.appInfoService.AppInfo.AccountInfo.SubscriptionPlan;

    public void EnsurePaidPlan(string feature)
    {
        if (!this.HasPaidPlan())
        {
            throw new PaidPlanRequiredException(feature);
        }
    }

    public bool HasPaidPlan()
    {
        // Compares underlying enum values, so any plan whose value exceeds Free counts as paid.
        return this.SubscriptionPlan > SubscriptionPlan.Free;
    }
}
