/*
 * Follow-up actions that an exception can suggest to the user.
 */
namespace Belvara.Common.Exceptions;

public enum BelvaraExceptionAction
{
    RetryCommand,
    OpenPricing,
}
