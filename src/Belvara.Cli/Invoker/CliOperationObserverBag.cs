/*
 * Fans out invocation events to every registered observer in registration order. It also routes
 * invoker messages to a consumer adapter chosen by the message type. When an observer throws
 * BelvaraCliException, the remaining observers still run, and the collected exceptions are merged
 * and thrown after the last one.
 */
using Belvara.Cli.Api.Exceptions;
using Belvara.Cli.Api.Invoker;
using Belvara.Core.Api.Invoker.State;
using Belvara.Data.Api.Models;
using Belvara.Infra.Adapters;

namespace Belvara.Cli.Invoker;

public class CliOperationObserverBag
{
	private readonly AdapterProvider<string, ICliInvokerMessageConsumerAdapter> _consumerAdapter;
	private readonly List<ICliOperationInvokerObserver> _operationObservers;

	public CliOperationObserverBag(
		IEnumerable<ICliOperationInvokerObserver> operationObservers,
		AdapterProvider<string, ICliInvokerMessageConsumerAdapter> consumerAdapter)
	{
		// The observers are enumerated once here, so each event goes to the same fixed set.
		this._operationObservers = operationObservers.ToList();
		this._consumerAdapter = consumerAdapter;
	}

	internal void Initialize(bool isCollection) => this.RunOnAllObservers(o => o.Initialize(isCollection));
	internal void OperationInvocationStarting(string path) => this.RunOnAllObservers(o => o.OperationInvocationStarting(path));
	internal void OperationInvocationCompleted(OperationInvokerState state) => this.RunOnAllObservers(o => o.OperationInvocationCompleted(state));
	internal void OperationInvocationFailed(string path, Exception exception) => this.RunOnAllObservers(o => o.OperationInvocationFailed(path, exception));

	public void OnException(BelvaraCliException ex) => this.RunOnAllObservers(o => o.OnException(ex));
	public void AllInvocationsCompleted() => this.RunOnAllObservers(o => o.AllInvocationsCompleted());
	public void CollectionInvocationStarting(string path) => this.RunOnAllObservers(o => o.CollectionInvocationStarting(path));
	public void CollectionInvocationCompleted() => this.RunOnAllObservers(o => o.CollectionInvocationCompleted());

	/// <summary>
	/// When GetAdapter returns null for a message type, the message is dropped without error.
	/// </summary>
	internal void Consume(InvokerMessage message) => this._consumerAdapter.GetAdapter(message.Type)?.Consume(message);

	/// <summary>
	/// For example, with three observers where the first and third throw BelvaraCliException, the
	/// second still runs, and Merge receives both exceptions before its result is thrown.
	/// </summary>
	private void RunOnAllObservers(Action<ICliOperationInvokerObserver> c)
	{
		// continue on error, collect the exceptions for later
		List<BelvaraCliException>? exceptions = null;
		foreach (var operationObserver in this._operationObservers)
		{
			try
			{
				// Only BelvaraCliException is collected. Any other exception stops the loop, and
				// the observers after it are skipped.
				c(operationObserver);
			}
			catch (BelvaraCliException ex)
			{
				// The list is created only on the first failure, so a run with no errors allocates
				// nothing.
				exceptions ??= new List<BelvaraCliException>();
				exceptions.Add(ex);
			}
		}

		// The list is null when nothing was caught, so the comparison is false and nothing is
		// thrown.
		if (exceptions?.Count > 0)
		{
			throw BelvaraCliException.Merge(exceptions);
		}
	}
}
