/*
 * Holds per-call state shared by the factory and the invoker. Operation, auth state and token are
 * fixed at construction, while callbacks and script APIs are set later by the invoker. The
 * callbacks default to no-ops, so the invoker can report without listeners.
 */
using Belvara.Core.Api.Auth;
using Belvara.Core.Api.Invoker;
using Belvara.Core.Api.Scripting;
using Belvara.Data.Api.Models;
using Belvara.Rest.Core.Scripting;
using Belvara.Rest.Data.Models;

namespace Belvara.Rest.Core.Invoker;

/// <summary>
/// These are the options required for the <see cref="RestInvoker"/>, used by its factory <see cref="RestInvokerFactory"/>.
/// </summary>
public class RestInvokerOptions
{
    internal RestInvokerOptions(IOperationWithDetail<RestOperationDetail, RestRequest> operation, IOperationAuthState? authState, CancellationToken cancellationToken)
    {
        Operation = operation;
        AuthState = authState;
        CancellationToken = cancellationToken;
    }

    public Action<InvokerMessage> OnMessage { get; set; } = _ => { };

    public Func<Task> OnError { get; set; } = () => Task.CompletedTask;

    public IOperationWithDetail<RestOperationDetail, RestRequest> Operation { get; }

    public IInvokerScriptApi? InvokerScriptApi { get; internal set; }

    public RestOperationScriptApi? ScriptApi { get; internal set; }

    /// <summary>
    /// Only the assembly reads it, for the HttpClient and the request converter.
    /// </summary>
    internal IOperationAuthState? AuthState { get; }
    public CancellationToken CancellationToken { get; }
}
