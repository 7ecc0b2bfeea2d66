using System;
using System.Threading.Tasks;
using Belvara.Core.Api.Invoker.State;
using Belvara.Core.Api.Scripting;
using Belvara.Data.Api.Models;
using Belvara.Infra.Api.Adapters;

namespace Belvara.Core.Api.Invoker;

/// <summary>
/// Untyped invoker contract used by the host. Requests must be of the factory's RequestType.
/// </summary>
public interface IInvokerAdapter
{
    void SetMessageListener(Action<InvokerMessage> listener);

    void SetErrorListener(Func<Task> listener);

    /// <summary>
    /// Set a custom script runner to bypass the default script runner.
    /// </summary>
    /// <remarks>Only useful for repeated invocation tasks. (e.g. importing)</remarks>
    void SetInvokerScriptRunner(IInvokerScriptApi invokerScript);

    /// <summary>
    /// Each call gives a fresh state for one invocation.
    /// </summary>
    OperationInvokerState CreateInvokerState();

    /// <summary>
    /// The SDK is completely inactive when this function is not called.
    /// This allows to prevent instantiating an IScriptRunner, which is very expensive.
    /// <br/>
    /// Is called in parallel with <see cref="Start" />
    /// </summary>
    Task InitializeScript();

    /// <summary>
    /// Is  called in parallel with <see cref="InitializeScript" />
    /// </summary>
    Task Start();

    /// <returns>returns false, if the SHOULD CLOSE was sent</returns>
    Task<bool> SendRequest(object request);

    /// <summary>
    /// Ends sending requests; call it after the last SendRequest.
    /// </summary>
    Task Complete();

    Task Cancel();
}
