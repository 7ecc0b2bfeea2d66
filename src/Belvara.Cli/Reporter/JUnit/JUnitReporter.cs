/*
 * Builds a JUnit XML report from operation invocation events and writes it to a file when all
 * invocations finish or a CLI exception is reported. Nothing is recorded until Enable supplies an
 * output path. Each operation becomes a test suite that is created when the operation starts and
 * filled in when it completes or fails, with the current collection path as its package.
 * Operations that have tests turn their test result messages into test cases; operations without
 * tests, and failed operations, get a single synthetic test case. Only one current suite and
 * stopwatch exist at a time, so start calls must alternate with completed or failed calls.
 */
using System;
using System.Diagnostics;
using System.IO.Abstractions;
using System.Linq;
using System.Xml.Serialization;
using Belvara.Cli.Api;
using Belvara.Cli.Api.Exceptions;
using Belvara.Cli.Api.Invoker;
using Belvara.Common.Extensions;
using Belvara.Core.Api.Invoker.State;
using Belvara.Data.Api.Models;

namespace Belvara.Cli.Reporter.JUnit;

public class JUnitReporter : ICliOperationInvokerObserver
{
	private readonly IFileSystem _fileSystem;
	private readonly TimeProvider _timeProvider;

	private readonly JUnitReport _report;
	/// <summary>
	/// Stays null until Enable is called, and serves both as the enabled flag and as the report
	/// file path.
	/// </summary>
	private string? _outputPath;

	private JUnitTestSuite? _currentTestSuite;
	private Stopwatch? _stopwatch;

	/// <summary>
	/// Set between the start and completion of a collection; suites created in that span use it as
	/// their package, and standalone operations get an empty package.
	/// </summary>
	private string? _currentCollection;

	public JUnitReporter(IFileSystem fileSystem, TimeProvider timeProvider)
	{
		_fileSystem = fileSystem;
		_timeProvider = timeProvider;
		_report = new();
	}

	private bool Enabled => _outputPath != null;

	public void Enable(string filePath)
	{
		_outputPath = filePath;
	}

	public void Initialize(bool isCollection)
	{
	}

	public void OperationInvocationStarting(string path)
	{
		if (!Enabled) return;
		CreateNewTestSuite(path);

		// Started after the suite is created, and read when the completed or failed notification
		// arrives.
		_stopwatch = Stopwatch.StartNew();
	}

	public void OperationInvocationCompleted(OperationInvokerState state)
	{
		if (!Enabled) return;

		_currentTestSuite!.Timestamp = _timeProvider.GetUtcNowDateTime();
		// Elapsed time is stored as decimal seconds; for example, 1500 ms becomes 1.5.
		_currentTestSuite.Time = (decimal)_stopwatch!.Elapsed.TotalSeconds;

		if (state.TestState.HasTests)
		{
			_currentTestSuite.Failures = state.TestState.FailedCount;
			_currentTestSuite.Tests = state.TestState.TotalCount;
			// The tests and failures counts come from TestState, not from the number of result
			// messages. Each case's duration is milliseconds divided by 1000, with a missing
			// duration counted as 0, so 250 ms becomes 0.25. A failed case carries its message
			// both in system-out and in the failure element, which falls back to an empty string.
			_currentTestSuite.TestCases = [.. state.InvokerMessages.OfType<TestResultMessage>().Select(t => new JUnitTestCase
			{
				Name = t.Name,
				Time = (decimal)(t.DurationMillis ?? 0) / 1000,
				Classname = _currentTestSuite.Name,
				SystemOut = t.Ok ? null : t.Message,
				Failure = t.Ok ? null : new JUnitTestCaseFailure
				{
					Type = "Failed test",
					Message = t.Message ?? string.Empty,
				},
			})];
		}
		else
		{
			// With no tests, one synthetic case passes or fails on the response status. A null
			// status leaves the code blank in the message, which is written only when the case
			// fails.
			AddSyntheticTest(
				isFailure: !state.HasSuccessfulOperationStatus,
				isError: false,
				testName: "Response status test",
				failureType: "Response status",
				$"Response status '{state.OperationStatus?.Code}' does not indicate success");
		}

		// Clearing the suite means a later failure notification creates a new suite instead of
		// overwriting this one.
		_currentTestSuite = null;
		_stopwatch = null;
	}

	public void OperationInvocationFailed(string path, Exception exception)
	{
		if (!Enabled) return;

		// A failure that arrives with no suite in progress still gets its own suite, so the error
		// is reported.
		if (_currentTestSuite == null) CreateNewTestSuite(path);

		_currentTestSuite!.Timestamp = _timeProvider.GetUtcNowDateTime();
		// With no stopwatch running, the time is 0.
		_currentTestSuite.Time = (decimal)(_stopwatch?.Elapsed.TotalSeconds ?? 0);

		// Counted as an error rather than a failure. For a BelvaraCliException the localized
		// message is used; otherwise the exception's own message is used.
		AddSyntheticTest(
			isFailure: false,
			isError: true,
			testName: "Error",
			failureType: exception.GetType().Name,
			failureMessage: exception is BelvaraCliException ex ? ex.LocalizedMessage : exception.Message);

		_currentTestSuite = null;
		_stopwatch = null;
	}

	public void CollectionInvocationStarting(string path)
	{
		if (!Enabled) return;
		_currentCollection = path;
	}

	public void CollectionInvocationCompleted()
	{
		if (!Enabled) return;
		_currentCollection = null;
	}

	public void AllInvocationsCompleted()
	{
		if (!Enabled) return;
		// Writes the whole accumulated report in one pass; suites are kept only in memory until
		// now.
		WriteReport();
	}

	public void OnException(BelvaraCliException ex)
	{
		if (!Enabled) return;

		// Writes whatever suites exist at the moment, so a run stopped by a CLI exception still
		// produces a partial report.
		WriteReport();
	}

	private void CreateNewTestSuite(string path)
	{
		// Id is the suite's index in the report: the first suite is 0, the second is 1.
		_currentTestSuite = new()
		{
			Id = _report.TestSuites.Count,
			Name = path,
			Hostname = Environment.MachineName,
			Package = _currentCollection ?? string.Empty,
		};
		_report.TestSuites.Add(_currentTestSuite);
	}

	private void AddSyntheticTest(bool isFailure, bool isError, string testName, string failureType, string? failureMessage)
	{
		// Counts are incremented, but the test case list is replaced by one entry. For a fresh
		// suite with a failing status, this gives tests=1 and failures=1.
		_currentTestSuite!.Tests++;
		if (isFailure) _currentTestSuite.Failures++;
		else if (isError) _currentTestSuite.Errors++;

		// A passing synthetic case has neither system-out nor a failure element; both are set only
		// for a failure or an error.
		_currentTestSuite!.TestCases = [new JUnitTestCase
		{
			Name = $"{testName} (added automatically by Belvara)",
			Time = 0,
			Classname = _currentTestSuite.Name,
			SystemOut = isFailure || isError ? failureMessage : null,
			Failure = !(isFailure || isError) ? null : new JUnitTestCaseFailure
			{
				Type = failureType,
				Message = failureMessage!,
			},
		}];
	}

	private void WriteReport()
	{
		// File.Create truncates an existing file, so each write replaces the previous report. The
		// stream is disposed when the method returns.
		using var stream = _fileSystem.File.Create(_outputPath!);
		var serializer = new XmlSerializer(typeof(JUnitReport));
		serializer.Serialize(stream, _report);
	}
}
