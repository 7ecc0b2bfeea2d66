/*
 * Wraps a typed IInvoker as an untyped IInvokerAdapter: the listener and script-runner setters,
 * InitializeScript, Start, Complete and Cancel pass straight through, while SendRequest downcasts
 * the object to TRequest and throws InvalidCastException on another type. CreateInvokerState
 * returns a new TInvokerState on each call. DisposeAsync hands disposal to DisposeAsNeeded on the
 * wrapped invoker.
 */
using System;
using System.Threading.Tasks;
using Belvara.Common.Utils;
using Belvara.Core.Api.Invoker.State;
using Belvara.Core.Api.Scripting;
using Belvara.Data.Api.Models;

namespace Belvara.Core.Api.Invoker;

public class InvokerAdapter<TRequest, TInvokerState>(IInvoker<TRequest> invoker) : IInvokerAdapter, IAsyncDisposable
    where TInvokerState : OperationInvokerState, new()
{
    public void SetMessageListener(Action<InvokerMessage> listener)
    {
        invoker.SetMessageListener(listener);
    }

    public void SetErrorListener(Func<Task> listener)
    {
        invoker.SetErrorListener(listener);
    }
    
    public void SetInvokerScriptRunner(IInvokerScriptApi invokerScript)
    {
        invoker.SetInvokerScriptRunner(invokerScript);
    }

    public OperationInvokerState CreateInvokerState()
    {
        return new TInvokerState();
    }

    public Task InitializeScript()
    {
        return invoker.InitializeScript();
    }

    public Task Start()
    {
        return invoker.Start();
    }

    public Task<bool> SendRequest(object request)
    {
        return invoker.SendRequest((TRequest)request);
    }

    public Task Complete()
    {
        return invoker.Complete();
    }

    public Task Cancel()
    {
        return invoker.Cancel();
    }

    public ValueTask DisposeAsync()
    {
        return invoker.DisposeAsNeeded();
    }
}
