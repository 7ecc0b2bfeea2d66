/*
 * Keeps the path of the operation in progress and running counts of started and failed operations
 * across observer callbacks. Each completion builds its line from the invoker state, and the final
 * callback turns any failures into a CLI exception.
 */
using System.CommandLine;
using Belvara.Cli.Api.Exceptions;
using Belvara.Cli.Api.Invoker;
using Belvara.Cli.Api.Rendering;
using Belvara.Common;
using Belvara.Common.Exceptions;
using Belvara.Common.Extensions;
using Belvara.Core.Api.Invoker.State;

namespace Belvara.Cli.Invoker;

/// <summary>
/// Prints one result line per operation, failures on the error stream, and ends the run with a
/// failure exit code if any operation or test failed.
/// </summary>
public class ResultConsumer(IConsole console) : ICliOperationInvokerObserver
{
	/// <summary>
	/// Completion reports whatever path the last start set, so each completion has to follow its
	/// own start before the next operation starts.
	/// </summary>
	private string _currentPath = string.Empty;
	private int _count;
	private int _failedCount;

	public void Initialize(bool isCollection)
	{
	}

	public void OperationInvocationStarting(string path)
	{
		_currentPath = path;
		_count++;
	}

	public void OperationInvocationCompleted(OperationInvokerState state)
	{
		// The status name falls back to the invocation state's enum name when there is no
		// operation status. For example, a path and its status followed by " in 1.5s, 3 of 4 tests
		// passed".
		var line = $"{_currentPath}: {state.OperationStatus?.StatusName ?? state.InvocationState.ToString()}";
		if (state.Duration != null)
		{
			line += $" in {state.Duration.Value.ToHumanReadableString()}";
		}

		if (state.TestState.HasTests)
		{
			line += $", {state.TestState.SuccessfulCount} of {state.TestState.TotalCount} tests passed";
		}

		if (state.Success)
		{
			console.WriteLine(line);
			return;
		}

		// A failed completion goes to the error stream, with the status detail message added after
		// a colon when there is one.
		_failedCount++;
		console.WriteErrorLine(string.IsNullOrEmpty(state.OperationStatus?.DetailMessage) ? line : $"{line}: {state.OperationStatus.DetailMessage}");
	}

	public void OperationInvocationFailed(string path, Exception exception)
	{
		_failedCount++;
		// Belvara exceptions show their user-facing localized message; other exceptions show their
		// plain message.
		console.WriteErrorLine($"{path}: {(exception is BelvaraException ex ? ex.LocalizedMessage : exception.Message)}");
	}

	public void CollectionInvocationStarting(string path)
	{
		console.WriteLine($"Collection {path}");
	}

	public void CollectionInvocationCompleted()
	{
	}

	public void AllInvocationsCompleted()
	{
		// For example, 2 failures out of 5 started operations throw "2 of 5 operations failed"
		// with the OperationInvocationFailed exit code. With no failures the run ends without an
		// exception.
		if (_failedCount > 0)
		{
			throw new BelvaraCliException($"{_failedCount} of {_count} operations failed", ExitCodes.OperationInvocationFailed);
		}
	}

	public void OnException(BelvaraCliException ex)
	{
	}
}
