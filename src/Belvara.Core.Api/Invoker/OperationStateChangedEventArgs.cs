/*
 * Event argument carrying one OperationInvocationState, fixed at construction.
 */
using System;
using Belvara.Core.Api.Invoker.State;

namespace Belvara.Core.Api.Invoker;

public class OperationStateChangedEventArgs(OperationInvocationState state) : EventArgs
{
    public OperationInvocationState State { get; } = state;
}
