/*
 * Activation state of a product: active, in a grace period, or expired.
 */
namespace Belvara.Core.Models
{
    public enum AccountProductActivationState
    {
        Active,
        InGracePeriod,
        Expired,
    }
}
