using System.CommandLine;
using System.CommandLine.Invocation;
using Belvara.Cli.Api.Exceptions;
using Belvara.Core.Api.Invoker;
using Belvara.Core.Invoker;

namespace Belvara.Cli.Invoker;

/// <summary>
/// Base for commands that run one or more operations. Subclasses resolve the paths, and this class
/// wraps the run so that observers see Initialize first, then per-operation events, then either
/// OnException or AllInvocationsCompleted.
/// </summary>
public abstract class CliInvoker<TOptions>
{
	private readonly IConsole _console;
	private readonly CliOperationObserverBag _cliOperationObserverBag;
	private readonly InvokerScopeFactory _invokerScopeFactory;
	private readonly InvocationContext _context;

	protected CliInvoker(
		IConsole console,
		CliOperationObserverBag cliOperationObserverBag,
		InvokerScopeFactory invokerScopeFactory,
		InvocationContext context)
	{
		this._console = console;
		this._cliOperationObserverBag = cliOperationObserverBag;
		this._invokerScopeFactory = invokerScopeFactory;
		this._context = context;
	}

	protected abstract bool IsCollection { get; }
	protected abstract Task ResolveOperationPathsAndInvoke(TOptions options, bool disableScripts, CancellationToken cancellationToken);

	public async Task Run(TOptions options, bool disableScripts)
	{
		var cancellationToken = this._context.GetCancellationToken();

		try
		{
			// The registration is disposed when the try block exits, so "Cancelling..." is printed
			// only while operations are still running.
			await using var registration = cancellationToken.Register(Cancel);

			this._cliOperationObserverBag.Initialize(this.IsCollection);

			// If this throws an BelvaraCliException, observers get OnException and the exception
			// is rethrown, so AllInvocationsCompleted is skipped. Other exception types skip both.
			await this.ResolveOperationPathsAndInvoke(options, disableScripts, cancellationToken);
		}
		catch (BelvaraCliException ex)
		{
			this._cliOperationObserverBag.OnException(ex);
			throw;
		}

		this._cliOperationObserverBag.AllInvocationsCompleted();
	}

	protected async Task InvokeOperation(string operationPath, string displayPath, bool disableScripts, CancellationToken cancellationToken)
	{
		// The invoker may return before the run's state settles, so completion is taken from the
		// first Done event. TrySetResult ignores any later state changes.
		var operationInvocationCompleted = new TaskCompletionSource();

		// The handlers are attached before Run so that no message or state change from the
		// run is missed.
		await using var scope = this._invokerScopeFactory.CreateOperationInvokerScope(operationPath, disableScripts, cancellationToken);
		scope.ReceivedMessage += (_, e) => this._cliOperationObserverBag.Consume(e.Message);
		scope.Done += (_, _) => operationInvocationCompleted.TrySetResult();

		this._cliOperationObserverBag.OperationInvocationStarting(displayPath);
		try
		{
			await scope.Run();
			// If Done never fires after Run, this await never completes.
			await operationInvocationCompleted.Task;
		}
		catch (Exception ex)
		{
			this._cliOperationObserverBag.OperationInvocationFailed(displayPath, ex);
			return;
		}

		this._cliOperationObserverBag.OperationInvocationCompleted(scope.OperationState);
	}

	private void Cancel() => this._console.WriteLine("Cancelling...");
}
