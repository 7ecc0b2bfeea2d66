/*
 * Three plan tiers, in the order Free, Pro, Enterprise.
 */
namespace Belvara.Data.Api.Models;

public enum SubscriptionPlan
{
    Free,
    Pro,
    Enterprise,
}
