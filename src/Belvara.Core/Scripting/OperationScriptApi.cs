/*
 * Provides the object scripts see under the name belvara. It offers user variables and the active
 * environment as sub-objects, runs named test callbacks and reports each outcome with its duration
 * as a TestResultMessage, writes trace messages and sleeps cancellably. Instances come from a
 * static factory taking the service provider, the message callback and the cancellation token.
 */
using Belvara.Common.Utils;
using Belvara.Common.XmlDocs;
using Belvara.Core.Api.Scripting;
using Belvara.Core.Invoker;
using Belvara.Core.Projects;
using Belvara.Core.Tracing;
using Belvara.Core.UserVariables;
using Belvara.Data.Api.Models;
using Microsoft.ClearScript;
using Microsoft.Extensions.DependencyInjection;

namespace Belvara.Core.Scripting;

[ScriptApi("belvara")]
[BuildXmlDocs]
public class OperationScriptApi
{
    private static readonly ActivatorUtils.ObjectFactory<OperationScriptApi, Action<InvokerMessage>, CancellationToken> _createOperationScriptApi = ActivatorUtils.CreateFactory<OperationScriptApi, Action<InvokerMessage>, CancellationToken>();
    private readonly Action<InvokerMessage> _onMessage;
    private readonly CancellationToken _cancellationToken;
    private readonly TimeProvider _timeProvider;

    public OperationScriptApi(Action<InvokerMessage> onMessage, TimeProvider timeProvider, VariableState variableState, OperationScriptRunner scriptRunner, ProjectAccessor projectAccessor, CancellationToken cancellationToken)
    {
        _onMessage = onMessage;
        _timeProvider = timeProvider;
        _cancellationToken = cancellationToken;

        variables = new UserVariablesScriptApi(variableState, scriptRunner);
        environment = new EnvironmentContainerScriptApi(projectAccessor, scriptRunner);
    }

    internal static OperationScriptApi Create(IServiceProvider sp, Action<InvokerMessage> onMessage, CancellationToken cancellationToken)
    {
        return _createOperationScriptApi(sp, onMessage, cancellationToken);
    }

    public UserVariablesScriptApi variables { get; }

    public EnvironmentContainerScriptApi environment { get; }

    public void test(string name, [ScriptType(typeof(Action))] dynamic callback)
    {
        var startedAt = _timeProvider.GetLocalNow();

        try
        {
            // Only a ScriptEngineException counts as a failed test, with its message carried in
            // the result; any other exception leaves test without reporting a result.
            callback();

            // Measured with the injected TimeProvider: a start of 10:00:00.000 and an end of
            // 10:00:01.250 give 1.25 seconds.
            var duration = _timeProvider.GetLocalNow() - startedAt;
            OnTestCompleted(name, true, duration);
        }
        catch (ScriptEngineException e)
        {
            var duration = _timeProvider.GetLocalNow() - startedAt;
            OnTestCompleted(name, false, duration, e.Message);
        }
    }

    public void trace(string message)
    {
        BelvaraTracing.Log.ScriptMessage(message);
    }

    public void sleep(int millisecondsTimeout)
    {
        // Waiting on the token's handle means cancelling the token ends the sleep early; the wait
        // result is ignored, so cancellation throws nothing here.
        _cancellationToken.WaitHandle.WaitOne(millisecondsTimeout);
    }

    private void OnTestCompleted(string name, bool ok, TimeSpan duration, string? message = null)
    {
        OnMessage(new TestResultMessage(name, ok, duration, message));
    }

    private void OnMessage(InvokerMessage message)
    {
        _onMessage.Invoke(message);
    }
}
