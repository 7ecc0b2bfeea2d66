/*
 * Collects one invocation's messages, test counts and status. Success prefers tests: once any test
 * result exists it is true only when none failed, e.g. 3 passed and 0 failed gives true even if
 * OperationStatus reports failure; without tests it follows OperationStatus.Success, false while
 * the status is null.
 */
using System;
using System.Collections.Generic;
using Belvara.Data.Api.Models;

namespace Belvara.Core.Api.Invoker.State;

public abstract class OperationInvokerState
{
    private readonly List<InvokerMessage> _invokerMessages = new();
    public TestState TestState { get; } = new();

    public OperationStatus? OperationStatus { get; protected set; }
    public bool HasSuccessfulOperationStatus => OperationStatus?.Success ?? false;

    public TimeSpan? Duration { get; protected set; }

    public bool Success => TestState.HasTests ? TestState.TestsSuccessful : HasSuccessfulOperationStatus;

    public OperationInvocationState InvocationState { get; set; }

    public IReadOnlyList<InvokerMessage> InvokerMessages => _invokerMessages;

    /// <summary>
    /// Keeps every message in arrival order and counts test results; an override that skips base
    /// loses both.
    /// </summary>
    public virtual void AddInvokerMessage(InvokerMessage invokerMessage)
    {
        _invokerMessages.Add(invokerMessage);
        if (invokerMessage is TestResultMessage testResultMessage)
        {
            TestState.AddTestResult(testResultMessage);
        }
    }
}
