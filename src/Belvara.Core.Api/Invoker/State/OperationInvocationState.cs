/*
 * Invocation lifecycle states; Waiting is 0, the default for an unset field.
 */
namespace Belvara.Core.Api.Invoker.State;

public enum OperationInvocationState
{
    Waiting,
    Sending,
    Completed,
    Cancelled,
    Failed
}
