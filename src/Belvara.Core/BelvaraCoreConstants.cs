/*
 * Holds the invoker name that core's script API provider reports.
 */
using Belvara.Core.Models;

namespace Belvara.Core
{
    internal static class BelvaraCoreConstants
    {
        public const string InvokerName = "core";
    }
}
