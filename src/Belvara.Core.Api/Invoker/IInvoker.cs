using System;
using System.Threading.Tasks;
using Belvara.Core.Api.Scripting;
using Belvara.Data.Api.Models;

namespace Belvara.Core.Api.Invoker;

/// <summary>
/// Contravariant in TRequest, so an invoker of a base request type can serve a derived one.
/// </summary>
public interface IInvoker<in TRequest>
{
    void SetMessageListener(Action<InvokerMessage> listener);

    void SetErrorListener(Func<Task> listener);

    /// <summary>
    /// Set a custom script runner to bypass the default script runner.
    /// </summary>
    /// <remarks>Only useful for repeated invocation tasks. (e.g. importing)</remarks>
    void SetInvokerScriptRunner(IInvokerScriptApi runner);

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
    
    /// <summary>
    /// The request could be of zero length, but never null
    /// </summary>
    /// <returns>returns false, if the SHOULD CLOSE was sent</returns>
    Task<bool> SendRequest(TRequest body);

    /// <summary>
    /// Ends sending requests for this invocation.
    /// </summary>
    Task Complete();

    /// <summary>
    /// Aborts the invocation.
    /// </summary>
    Task Cancel();
}
