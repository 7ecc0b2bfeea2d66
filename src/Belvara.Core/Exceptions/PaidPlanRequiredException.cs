/*
 * Raised when a feature needs a paid plan. It names the feature and offers the user two actions,
 * retry and open pricing.
 */
using Belvara.Common.Exceptions;
using System.Collections.Generic;

namespace Belvara.Core.Exceptions
{
    public class PaidPlanRequiredException : BelvaraException
    {
        public PaidPlanRequiredException(string feature)
            : base("Paid plan is required for feature " + feature, Belvara.Core.Resources.Strings.Exceptions_PaidPlanRequired, feature)
        {
        }

        public override IReadOnlyCollection<BelvaraExceptionAction> Actions => PaidPlanRequiredActions;

        /// <summary>
        /// One static array serves every instance, listing retry first, then pricing.
        /// </summary>
        static readonly IReadOnlyList<BelvaraExceptionAction> PaidPlanRequiredActions = new[]
        {
            BelvaraExceptionAction.RetryCommand,
            BelvaraExceptionAction.OpenPricing
        };
    }
}
