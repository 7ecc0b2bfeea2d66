/*
 * Counts passed and failed test results. TestsSuccessful is true with zero failures even when no
 * test ran, so HasTests must be checked first, as OperationInvokerState.Success does.
 */
using Belvara.Data.Api.Models;

namespace Belvara.Core.Api.Invoker.State;

public class TestState
{
    public int FailedCount { get; internal set; }

    public int SuccessfulCount { get; internal set; }

    public int TotalCount => FailedCount + SuccessfulCount;

    public bool HasTests => FailedCount > 0 || SuccessfulCount > 0;

    public bool TestsSuccessful => FailedCount == 0;

    internal void AddTestResult(TestResultMessage testResultMessage)
    {
        if (testResultMessage.Ok)
        {
            SuccessfulCount++;
        }
        else
        {
            FailedCount++;
        }
    }
}
